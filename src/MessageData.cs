/// <summary>
/// A message of the inbox (PageMessages). Type holds a MessageType value.
/// </summary>
public class MessageData : PlayerProfileData
{
    /// <summary>
    /// The senders and the inbox name the same kinds differently, so the names come in pairs.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Members are numbered by position: Embedded 0, the second member 1, LifeReceived 2,
        /// ExtraLifeReceived 3, Slushious 4, and each alias shares its partner's number. Type is
        /// saved as that int, so inserting or reordering members changes what saved messages mean.
        /// </summary>
        Embedded,
        Swrve,
        FromSwrve = Swrve,
        LifeReceived,
        FacebookLifeReceived = LifeReceived,
        ExtraLifeReceived,
        ExtraLifeGift = ExtraLifeReceived,
        Slushious,
        SlushReceived = Slushious
    }

    public string Id;
    public int Type;
    public string Title;
    public string ShortText;
    public string Message;
    public string ImageUrl;
    public string SpriteIcon;
    public bool Checked;
    public bool Read;
    public int Amount;
    public string ActionType;
    public string ActionParams;
    public long EndDateTick;
    public string FBFriendId;

    /// <summary>
    /// Each field sits under a short key that PutData must write identically. A missing key gives
    /// the default, so an entry saved with fewer fields reads back with empty strings, zero and
    /// false.
    /// </summary>
    protected override void GrabData()
    {
        Id = Data.GrabString("id", string.Empty);
        // A missing type reads as 0, which is Embedded.
        Type = Data.GrabInt("t", 0);
        Title = Data.GrabString("ti", string.Empty);
        ShortText = Data.GrabString("st", string.Empty);
        Message = Data.GrabString("m", string.Empty);
        ImageUrl = Data.GrabString("iu", string.Empty);
        SpriteIcon = Data.GrabString("si", string.Empty);
        Checked = Data.GrabBool("c", false);
        Read = Data.GrabBool("r", false);
        Amount = Data.GrabInt("a", 0);
        ActionType = Data.GrabString("at", string.Empty);
        ActionParams = Data.GrabString("ap", string.Empty);
        // A missing end reads as tick 0.
        EndDateTick = Data.GrabLong("ed", 0);
        FBFriendId = Data.GrabString("fb", string.Empty);
    }

    /// <summary>
    /// Writes every field on each save, including the empty ones, under the keys GrabData reads. A
    /// key renamed on only one side loses that field on the next load.
    /// </summary>
    protected override void PutData()
    {
        Data.Put("id", Id);
        // Type goes out as a plain int, not as a MessageType.
        Data.Put("t", Type);
        Data.Put("ti", Title);
        Data.Put("st", ShortText);
        Data.Put("m", Message);
        Data.Put("iu", ImageUrl);
        Data.Put("si", SpriteIcon);
        Data.Put("c", Checked);
        Data.Put("r", Read);
        Data.Put("a", Amount);
        Data.Put("at", ActionType);
        Data.Put("ap", ActionParams);
        Data.Put("ed", EndDateTick);
        Data.Put("fb", FBFriendId);
    }
}
