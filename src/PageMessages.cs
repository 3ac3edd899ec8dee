/*
 * Keeps the player's inbox as MessageData entries keyed by message id, plus a running id counter
 * and a count of unread messages, all read and written under the same keys in GrabData and
 * PutData. AddNewMessage creates or replaces entries. DeleteMessage and
 * DecrementNewMessageCountIfNeeded lower the unread count. GetMessages returns a sorted copy for
 * display.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class PageMessages : HomePlayerProfilePage
{
    private Dictionary<string, MessageData> _messages = new Dictionary<string, MessageData>();
    private int _uniqueId;
    /// <summary>
    /// Counts stored messages not yet marked Read; it rises only when a new id is inserted and
    /// falls once per message in DecrementNewMessageCountIfNeeded.
    /// </summary>
    private int _newMessageCount;

    public PageMessages()
    {
    }

    protected override void GrabData()
    {
        _messages = Data.GrabPlayerProfileDataDictionary<MessageData>("m");
        _uniqueId = Data.GrabInt("uid", 0);
        _newMessageCount = Data.GrabInt("nc", 0);
    }


    protected override void PutData()
    {
        Data.PutPlayerProfileDataDictionary<MessageData>("m", _messages);
        Data.Put("uid", _uniqueId);
        Data.Put("nc", _newMessageCount);
    }

    private string GenerateUniqueMessageKey()
    {
        // The counter is bumped before building the key, so a fresh profile yields message_id_1,
        // message_id_2 and so on; it is persisted under "uid" so keys stay unique across loads.
        _uniqueId++;
        Unsync();
        return "message_id_" + _uniqueId;
    }

    public void AddNewMessage(MessageData.MessageType type, string title = "", string shortText = "", string message = "", string imageUrl = "", string spriteIcon = "",
        bool isChecked = false, bool read = false, int amount = 0, string id = "", string actionType = "", string actionParams = "", long endDateTick = 0L, 
        
        string fbFriendId = "")
    {
        MessageData messageData = new MessageData();

        // Only an empty id triggers generation; the counter advances here even if the
        // FacebookLifeReceived check below then drops the message.
        messageData.Id = (id == string.Empty) ? GenerateUniqueMessageKey() : id;

        messageData.Type = (int)type;
        messageData.Title = title;
        messageData.ShortText = shortText;
        messageData.Message = message;
        messageData.ImageUrl = imageUrl;
        messageData.SpriteIcon = spriteIcon;
        messageData.Checked = isChecked;
        messageData.Read = read;
        messageData.Amount = amount;
        messageData.ActionType = actionType;
        messageData.ActionParams = actionParams;
        messageData.EndDateTick = endDateTick;
        messageData.FBFriendId = fbFriendId;

        // Если во входящих сообщениях уже лежит сообщение, полученное от данного друга
        if (type == MessageData.MessageType.FacebookLifeReceived && ContainsLifeReceivedBy(fbFriendId))
        {
            return;
        }

        // Replacing an existing id leaves the count unchanged, so re-adding a message does not
        // count it as new twice.
        if (!_messages.ContainsKey(messageData.Id))
        {
            ++_newMessageCount;
        }
        _messages[messageData.Id] = messageData;
        Unsync();
    }

    public void DeleteMessage(string id)
    {
        if (_messages.ContainsKey(id))
        {
            // Must run before Remove: it looks the message up to check Read, and after removal it
            // would find nothing and leave the unread count too high.
            DecrementNewMessageCountIfNeeded(id);
            _messages.Remove(id);
            Unsync();
        }
    }

    public bool ContainsMessage(string id)
    {
        return _messages.ContainsKey(id);
    }

    public bool ContainsLifeReceivedBy(string friendId)
    {
        foreach (var pair in _messages)
        {
            if (pair.Value.Type == (int)MessageData.MessageType.FacebookLifeReceived && pair.Value.FBFriendId == friendId)
                return true;
        }
        return false;
    }

    public List<MessageData> GetMessages()
    {
        List<MessageData> messages = new List<MessageData>();
        foreach (KeyValuePair<string, MessageData> keyValuePair in _messages)
        {
            messages.Add(keyValuePair.Value);
        }

        // OrderBy is a stable sort, so the second sort by Type keeps this unread-first order
        // inside each Type. Example: type 2 read, type 1 read, type 2 unread come out as type 1
        // read, type 2 unread, type 2 read.
        List<MessageData> messagesDescending = messages.OrderBy(m => m.Read).ToList(); // sorting : unread first
        
        List<MessageData> messagesDescendingAscending = messagesDescending.OrderBy(m => m.Type).ToList();

        return messagesDescendingAscending;
    }

    public int GetNewMessageCount()
    {
        return _newMessageCount;
    }


    public void DecrementNewMessageCountIfNeeded(string messageId)
    {
        MessageData data;
        if (_messages.TryGetValue(messageId, out data))
        {
            // Marking the message Read makes a second call for the same id a no-op, so the count
            // drops at most once per message.
            if (!data.Read)
            {
                _newMessageCount--;
                _messages[messageId].Read = true;
                Unsync();
            }
        }
    }
}
