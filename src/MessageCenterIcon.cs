/*
 * Shows the player's new-message count on an icon and adds the database's embedded messages to the
 * player's message store, where they count like any other message.
 */
using UnityEngine;

/// <summary>
/// This is a icon class that will represent message center of the player but also the embedded messages.
/// </summary>
public class MessageCenterIcon : MonoBehaviour {

	public tk2dTextMesh Number;
	public DotsRotator IconAnim;
	public GameObject CounterGO;

	void OnEnable()
	{
		// Add embedded messages
		foreach (EmbeddedMessagesData.EmbeddedMessage embeddedMessage in Database.Instance.EmbeddedMessagesData.EmbeddedMessages)
		{
			// Checking the id first means enabling the icon again does not add the same embedded
			// message a second time.
			if (!HomePlayerProfile.Messages.ContainsMessage(embeddedMessage.Id))
			{
				HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.Embedded, embeddedMessage.Title, string.Empty, embeddedMessage.Message, string.Empty, 
				        string.Empty, false, false, 0, embeddedMessage.Id, string.Empty, string.Empty, 0, string.Empty);
			}
		}
	}

    void Update()
    {
        int nbrMess = HomePlayerProfile.Messages.GetNewMessageCount();
        // Comparing against the shown text means the counter and animation are only touched when
        // the count changes, e.g. from 0 to 2.
        if (Number.text != nbrMess.ToString())
        {
            Number.text = nbrMess.ToString();
            if (nbrMess > 0)
            {
                CounterGO.SetActive(true);
                IconAnim.Active = true;
            }
            else
            {
                CounterGO.SetActive(false);
                IconAnim.Active = false;
            }
        }
    }

	private void OpenMessageCenter()
	{
		ViewManager.Instance.ShowView("MessageCenterPopup");
	}
}
