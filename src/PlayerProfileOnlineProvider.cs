using System.Collections.Generic;

/// <summary>
/// Keeps profiles on the game server. There is no server here, so every load and save fails as
/// when the device is offline.
/// </summary>
public class PlayerProfileOnlineProvider : PlayerProfileProvider
{
    public override void Load(string profileId, LoadCallback callback)
    {
        callback(false, PlayerProfile.kSchemaVersion, null);
    }

    public override void Save(string profileId, int schemaVersion, Dictionary<string, string> blobs, PlayerProfile.SaveCallback callback)
    {
        if (callback != null)
        {
            callback(false);
        }
    }
}
