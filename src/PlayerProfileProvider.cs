using System.Collections.Generic;

/// <summary>
/// Where a profile's pages are kept. Load answers with the page blobs and the schema version they
/// were written with, or with success false when the profile cannot be read there.
/// </summary>
public abstract class PlayerProfileProvider
{
    public delegate void LoadCallback(bool success, int schemaVersion, Dictionary<string, string> blobs);

    public abstract void Load(string profileId, LoadCallback callback);

    public abstract void Save(string profileId, int schemaVersion, Dictionary<string, string> blobs, PlayerProfile.SaveCallback callback);
}
