/*
 * Turns Swrve push notifications into message-centre entries. Received and opened notifications
 * take the same path: the text and a fixed set of string keys are copied into a string map. Only
 * when message_center is the string "true" are missing fields filled with defaults and the entry
 * saved. Entries that arrive before the game session has started wait in a queue, which the
 * session-start event drains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwrvePushNotificationListener : Swrve.ISwrvePushNotificationListener
{
    /// <summary>
    /// Holds complete, default-filled entries that SaveToMessageCenter could not store yet.
    /// </summary>
    private Queue<Dictionary<string, string>> pushNotificationDataQueue = new Queue<Dictionary<string, string>>();

    public SwrvePushNotificationListener()
    {
        // Subscribes at construction, so GameFlowManager.Instance must already exist when the
        // listener is created.
        GameFlowManager.Instance.OnGameSessionStarted += OnGameSessionStarted;
    }

    public void OnNotificationReceived(Dictionary<string, object> notificationJson)
    {
        OnManageAndroidPushNotification(notificationJson);
    }

    public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
    {
        OnManageAndroidPushNotification(notificationJson);
    }

    private void OnManageAndroidPushNotification(Dictionary<string, object> notificationJson)
    {
        object messages;
        // Used when the notification has no "text" key; a null or empty text is replaced again in
        // ParseDictionary.
        string notificationText = "Empty message"; // Do not localize, Swrve notification text

        if (notificationJson.TryGetValue("text", out messages))
        {
            // The value must be a string, or the cast throws.
            notificationText = (string) messages;
        }

        ParseDictionary(notificationJson, notificationText);
    }

    private void ParseDictionary(System.Collections.IDictionary dic, string notificationText)
    {
        string notificationMessage = "Empty message"; // Do not localize, Swrve notification text

        if (!string.IsNullOrEmpty(notificationText))
        {
            notificationMessage = notificationText;
        }

        Dictionary<string, string> pushNotificationData = new Dictionary<string, string>();
        pushNotificationData["message"] = notificationMessage;

        // Only the listed keys are copied, and each of their values must be a string; every other
        // key is ignored.
        foreach (System.Collections.DictionaryEntry kvp in dic)
        {
            if ((string)kvp.Key == "actionType")
            {
                pushNotificationData["actionType"] = (string) kvp.Value;
            }
            else if ((string)kvp.Key == "actionParams")
            {
                pushNotificationData["actionParams"] = (string)kvp.Value;
            }
            else if ((string)kvp.Key == "message_center")
            {
                pushNotificationData["message_center"] = (string)kvp.Value;
            }
            else if ((string)kvp.Key == "id")
            {
                pushNotificationData["id"] = (string)kvp.Value;
            }
            else if ((string)kvp.Key == "shortText")
            {
                pushNotificationData["shortText"] = (string)kvp.Value;
            }
            else if ((string)kvp.Key == "endDate")
            {
                DateTime endDateTime;
                // Date text is turned into ticks text. Unparseable text is dropped here and later
                // replaced by the one-day default.
                if (DateTime.TryParse((string)kvp.Value, out endDateTime))
                {
                    pushNotificationData["endDate"] = endDateTime.Ticks.ToString();
                }
            }
            else if ((string)kvp.Key == "spriteIcon")
            {
                pushNotificationData["spriteIcon"] = (string)kvp.Value;
            }
            else if ((string)kvp.Key == "origin")
            {
                pushNotificationData["origin"] = (string)kvp.Value;
            }
            else if ((string)kvp.Key == "issue_id")
            {
                pushNotificationData["issue_id"] = (string)kvp.Value;
            }         
        }

        string messageCenter;
        // The comparison is exact and case-sensitive, so a value of "True" or "1" means the
        // notification is not stored.
        if (pushNotificationData.TryGetValue("message_center", out messageCenter) && messageCenter == "true")
        {
            string id;
            if (pushNotificationData.TryGetValue("id", out id) == false)
            {
                string guid = Guid.NewGuid().ToString();
                pushNotificationData["id"] = "swrve_unique_id_" + guid;
            }

            string shortText;
            if (pushNotificationData.TryGetValue("shortText", out shortText) == false)
            {
                pushNotificationData["shortText"] = "MESSAGE FROM SWRVE";
            }

            string spriteIcon;
            if (pushNotificationData.TryGetValue("spriteIcon", out spriteIcon) == false)
            {
                pushNotificationData["spriteIcon"] = "CharacterSmekSmall";
            }

            string endDate;
            long endDateTicks;
            // endDate here is ticks text; a missing one becomes now plus one day.
            if (pushNotificationData.TryGetValue("endDate", out endDate) == false || long.TryParse(endDate, out endDateTicks) == false)
            {
                DateTime endDateTime = DateTime.UtcNow.AddDays(1);
                pushNotificationData["endDate"] = endDateTime.Ticks.ToString();
            }

            string actionType;
            // With no actionType, the message defaults to read_message with empty parameters.
            if (pushNotificationData.TryGetValue("actionType", out actionType) == false)
            {
                pushNotificationData["actionType"] = "read_message";
            }

            string actionParams;
            if (pushNotificationData.TryGetValue("actionParams", out actionParams) == false)
            {
                pushNotificationData["actionParams"] = string.Empty;
            }
            
            SaveToMessageCenter(pushNotificationData);
        }
    }

    private void OnGameSessionStarted()
    {
        // Drains every queued entry in arrival order once the session has started.
        while (pushNotificationDataQueue.Count > 0)
        {
            SaveToMessageCenter(pushNotificationDataQueue.Dequeue());
        }     
    }

    private void SaveToMessageCenter(Dictionary<string, string> pushNotificationData)
    {
        // Checked again on every call, so entries are stored directly once the session is running.
        if (GameFlowManager.Instance.IsGameSessionStarted == false)
        {
            pushNotificationDataQueue.Enqueue(pushNotificationData);
            return;
        }

        // These keys are always present because ParseDictionary fills defaults before calling; the
        // message key comes from the notification text.
        string id = pushNotificationData["id"];
        string message = pushNotificationData["message"];
        string spriteIcon = pushNotificationData["spriteIcon"];
        string parameters = pushNotificationData["actionParams"];
        // endDate holds tick text, which is converted back to a long for AddNewMessage.
        long endDateTicks = Convert.ToInt64(pushNotificationData["endDate"]);

        HomePlayerProfile.Messages.AddNewMessage(MessageData.MessageType.FromSwrve, string.Empty, pushNotificationData["shortText"], message, string.Empty, spriteIcon, false, false, 0, id, pushNotificationData["actionType"], parameters, endDateTicks, string.Empty); 
    }
}
