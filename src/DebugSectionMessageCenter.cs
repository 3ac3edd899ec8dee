/*
 * Debug menu section that opens the message center popup or adds test messages to the player's
 * message list through HomePlayerProfile.Messages. OnValueChanged dispatches on the reflected
 * action field name.
 */
using System;
using System.Reflection;
using UnityEngine;

public class DebugSectionMessageCenter : DebugSection
{
    [DebugAction]
    public Action AddLifeReceivedToMessageCenter;

    [DebugAction]
    public Action AddExtraLifeRewardToMessageCenter;

    [DebugAction]
    public Action ShowMessageCenter;

    public override void OnValueChanged(FieldInfo fieldInfo)
    {
        switch (fieldInfo.Name)
        {
            case "ShowMessageCenter":
                // Opens the view by its name, with null as the second argument.
                ViewManager.Instance.ShowView("MessageCenterPopup", null);
                break;

            case "AddLifeReceivedToMessageCenter":
                // Adds a life-received message with a placeholder sender name and identifier,
                // leaving the other text fields empty.
                HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.FacebookLifeReceived, string.Empty, "John Doe", string.Empty, string.Empty, string.Empty, false, false, 0, string.Empty, string.Empty, string.Empty, 0, "12345678");
                break;

            case "AddExtraLifeRewardToMessageCenter":
                // Adds an extra-life reward message with every text field empty.
                HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.ExtraLifeReceived, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, false, false, 0, string.Empty, string.Empty, string.Empty, 0, string.Empty);
                break;

        }
    }
}
