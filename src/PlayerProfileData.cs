using System.Collections.Generic;

/// <summary>
/// An entry kept in a page's dictionary (a character, a friend, a message...). Serialize fills
/// Data.Data from the fields; Deserialize reads them back, from an empty store when Data.Data is
/// null.
/// </summary>
public abstract class PlayerProfileData
{
    public PlayerProfileDataStore Data = new PlayerProfileDataStore();

    public void Serialize()
    {
        Data.Data = new Dictionary<string, object>();
        PutData();
    }

    public void Deserialize()
    {
        if (Data.Data == null)
        {
            Data.Data = new Dictionary<string, object>();
        }
        GrabData();
    }

    protected abstract void GrabData();

    protected abstract void PutData();
}
