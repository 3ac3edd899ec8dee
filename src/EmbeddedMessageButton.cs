using UnityEngine;

/// <summary>
/// Inbox button of a message shipped with the game: it shows a shortened title and opens the full
/// message in the message popup.
/// </summary>
public class EmbeddedMessageButton : MessageButton
{
	public tk2dTextMesh Title;
	public GameObject UnreadIcon;

	public string CompleteTitle;
	public string Message;

	public void SetMessageRead(bool read)
	{
		UnreadIcon.SetActive(!read);
	}

	protected override void OnClick()
	{
		base.OnClick();
		SetMessageRead(true);

		MessagePopup messagePopup = ViewManager.Instance.ShowView("MessagePopup") as MessagePopup;
		messagePopup.SetMessage(CompleteTitle, Message);
	}
}
