using System.Collections.Generic;
using SellariaMiniJSON;

/// <summary>
/// A page of the player's profile: GrabData reads the page's fields from Data after its blob is
/// parsed, PutData writes them before the blob is made.
/// </summary>
public abstract class HomePlayerProfilePage : PlayerProfilePage
{
    public PlayerProfileDataStore Data = new PlayerProfileDataStore();

    protected abstract void GrabData();

    protected abstract void PutData();

    public override void Serialize()
    {
        Data.Data = new Dictionary<string, object>();
        PutData();
        Blob = Json.Serialize(Data.Data);
    }

    public override void Deserialize()
    {
        Data.Data = (string.IsNullOrEmpty(Blob) ? null : Json.Deserialize(Blob) as Dictionary<string, object>) ?? new Dictionary<string, object>();
        GrabData();
    }
}
