/*
 * Builds the scrollable message list. Each refresh destroys the previous buttons, rereads the
 * stored messages and deletes the ones no longer wanted. It then creates one prefab per remaining
 * message and stacks the buttons in the scroll area. A refresh runs once when the view is shown,
 * through a handler that removes itself, and again whenever a message button reports a deletion.
 * Touch drags are turned into a clamped 0–1 scroll value by hand in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageCenterMenu : View
{
    public tk2dUIScrollableArea ScrollableArea;
    public GameObject EmbeddedMessageButtonPrefab;
    public GameObject LifeReceivedMessageButtonPrefab;
    public GameObject SwrveInAppMessageButtonPrefab;
    public GameObject SlushReceivedMessageButtonPrefab;
    public GameObject ExtraLifeMessageButtonPrefab;

    /// <summary>
    /// Replaced wholesale by the list from HomePlayerProfile.Messages on every refresh.
    /// </summary>
    private List<MessageData> _messages = new List<MessageData>();
    /// <summary>
    /// Button objects currently shown, in display order; SetButtons positions each one by its index
    /// here.
    /// </summary>
    private List<GameObject> _messageButtons = new List<GameObject>();

    /// <summary>
    /// Scroll position kept between frames, clamped to 0–1 before it is written to the scroll area.
    /// </summary>
    private float _value;

    void OnEnable()
    {
        MessageButton.OnMessageDeletion += RefreshMessages;
        // Subscribes the View overload, which unsubscribes itself, so showing the view triggers a
        // single refresh per enable.
        OnShown += RefreshMessages;
        // With the collider off, scrolling is driven from Update and not through the area's own
        // collider.
        ScrollableArea.collider.enabled = false;
    }

    void OnDisable()
    {
        MessageButton.OnMessageDeletion -= RefreshMessages;
    }

    void RefreshMessages(View view)
    {
        OnShown -= RefreshMessages;
        RefreshMessages();
    }

    private void RefreshMessages()
    {
        _messages.Clear();

        // Old buttons are destroyed before the list is rebuilt, so repeated refreshes do not stack
        // duplicates; Unity's Destroy takes effect at the end of the frame.
        foreach (GameObject messageButton in _messageButtons)
        {
            Destroy(messageButton);
        }

        _messageButtons.Clear();

        _messages = HomePlayerProfile.Messages.GetMessages();

        for (int i=0; i<_messages.Count; i++)
        {
            // Drops a message and removes it from storage in two cases. One is type Swrve with a
            // nonzero EndDateTick already earlier than the current UTC ticks; zero means no
            // expiry. The other is type Slushious while ProgressionGate is false. Because && binds
            // tighter than ||, the Slushious test is evaluated as one group.
            if((_messages[i].Type == (int)MessageData.MessageType.Swrve && _messages[i].EndDateTick != 0 && _messages[i].EndDateTick < DateTime.UtcNow.Ticks) || _messages[i].Type == (int)MessageData.MessageType.Slushious && !HomePlayerProfile.Progression.ProgressionGate)
            {
                // There was no point wasting recources downloading an image for a message we don't care about
                HomePlayerProfile.Messages.DeleteMessage(_messages[i].Id);
                continue;
            }

            CreateMessageButton(_messages[i]);
        }

        // Layout runs once, after all buttons exist, because the content length depends on the
        // final count.
        SetButtons();
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved && ScrollableArea.ContentLength > 0)
            {
                // Turns the finger's vertical pixel movement into a fraction of the content,
                // scaled by 10. With 4 buttons ContentLength is 400, so a 20-pixel upward drag
                // adds 20 / 400 * 10 = 0.5. The ContentLength check keeps an empty list from
                // dividing by zero.
                var deltaY = ((float)Input.GetTouch(0).deltaPosition.y / (float)ScrollableArea.ContentLength) * 10;
                _value += deltaY;
                if (_value < 0) _value = 0;
                if (_value > 1) _value = 1;

                ScrollableArea.Value = _value;
            }
        }
    }

    private void CreateMessageButton(MessageData message)
    {
        // Each type gets its own prefab; a type not listed here gets no button and is not added to
        // _messageButtons.
        switch ((MessageData.MessageType)message.Type)
        {
            case MessageData.MessageType.Embedded:
                EmbeddedMessageButton embeddedMB = (Instantiate(EmbeddedMessageButtonPrefab) as GameObject).GetComponent<EmbeddedMessageButton>();
                embeddedMB.Id = message.Id;

                string embeddedTitle = SellariaLocalization.Instance.GetValue(message.Title);
                // Titles over 16 characters keep their first 16 and are padded with dots to 19, so
                // a 25-character title shows as 16 characters plus "...".
                if (embeddedTitle.Length > 16)
                {
                    embeddedTitle = embeddedTitle.Substring(0, 16);
                    embeddedTitle = embeddedTitle.PadRight(19, '.');
                }
                embeddedMB.Title.text = embeddedTitle;

                // The full localized title and body stay on the button, apart from the shortened
                // label.
                embeddedMB.CompleteTitle = SellariaLocalization.Instance.GetValue(message.Title);
                embeddedMB.Message = SellariaLocalization.Instance.GetValue(message.Message);

                embeddedMB.SetMessageRead(message.Read);
                _messageButtons.Add(embeddedMB.gameObject);
                break;
            case MessageData.MessageType.LifeReceived:
                LifeReceivedMessageButton lifeMB = (Instantiate(LifeReceivedMessageButtonPrefab) as GameObject).GetComponent<LifeReceivedMessageButton>();
                lifeMB.Id = message.Id;
                string friendName = message.ShortText;
                {
                    // Names over 20 characters are cut to 20 and get a single trailing dot, for 21
                    // characters in all.
                    if (friendName.Length > 20)
                    {
                        friendName = friendName.Substring(0, 20);
                        friendName = friendName.PadRight(21, '.');
                    }
                }
                lifeMB.FriendName.text = friendName;
                lifeMB.DownloadFBPicture(message.ImageUrl);
                _messageButtons.Add(lifeMB.gameObject);
                break;
            case MessageData.MessageType.Swrve:
                SwrveInAppMessageButton swrveMB = (Instantiate(SwrveInAppMessageButtonPrefab) as GameObject).GetComponent<SwrveInAppMessageButton>();
                swrveMB.Id = message.Id;
                string shortText = message.ShortText;
                {
                    // Text over 50 characters is cut to 47 and padded back to 50, ending in "...";
                    // text of exactly 50 is left whole.
                    if (shortText.Length > 50)
                    {
                        shortText = shortText.Substring(0, 47);
                        shortText = shortText.PadRight(50, '.');
                    }
                }
                swrveMB.ShortText.text = shortText;
                swrveMB.ActionType = message.ActionType;
                swrveMB.ActionParams = message.ActionParams;
                swrveMB.SpriteIcon.SetSprite(message.SpriteIcon);
                // Unlike the embedded case, the body is passed on without localization.
                swrveMB.Message = message.Message;
                _messageButtons.Add(swrveMB.gameObject);
                break;
            case MessageData.MessageType.Slushious:
                SlushReceivedMessageButton slushMB = (Instantiate(SlushReceivedMessageButtonPrefab) as GameObject).GetComponent<SlushReceivedMessageButton>();
                slushMB.Id = message.Id;
                string slusherName = message.ShortText;
                {
                    if (slusherName.Length > 20)
                    {
                        slusherName = slusherName.Substring(0, 20);
                        slusherName = slusherName.PadRight(21, '.');
                    }
                }
                slushMB.FriendName.text = slusherName;
                _messageButtons.Add(slushMB.gameObject);
                break;
            case MessageData.MessageType.ExtraLifeGift:
                ExtraLifeMessageButton extraMB = (Instantiate(ExtraLifeMessageButtonPrefab) as GameObject).GetComponent<ExtraLifeMessageButton>();
                // Extra-life gift buttons carry only the message id.
                extraMB.Id = message.Id;
                _messageButtons.Add(extraMB.gameObject);
                break;
        }
    }

    private void SetButtons()
    {
        Transform contentTransform = ScrollableArea.contentContainer.transform;

        for (int i = 0; i < _messageButtons.Count; i++)
        {
            // Parenting to the content container makes the buttons move with the scroll area.
            _messageButtons[i].transform.parent = contentTransform;

            // Buttons sit 100 units apart going down: three buttons land at y 0, -100 and -200.
            _messageButtons[i].transform.localPosition = new Vector3(0, i * -100, 0);
        }

        // Swiping is allowed only above five buttons. ContentLength is 100 per button, so 3
        // buttons give 300 and an empty list gives 0.
        ScrollableArea.allowSwipeScrolling = _messageButtons.Count > 5;
        ScrollableArea.ContentLength = 100 * _messageButtons.Count;
    }
}
