/*
 * Turns PlayerProfile's page blobs into backend player states and back. Load copies a state's
 * entries into a blob dictionary, and Save builds a fresh state from the blobs. Both answer
 * through the manager's request callbacks, so results arrive later, not within the call.
 */
using System.Collections.Generic;
using MirrorsPlayer;
using UnityEngine;

/// <summary>
/// Keeps profiles on the game server, as player states named after the profile (one entry per
/// page; the state's version is the schema version), through the backend client's
/// PersistentManager.
/// </summary>
public class PlayerProfileOnlineProvider : PlayerProfileProvider
{
    static PersistentManager Manager()
    {
        // Reuses the scene's PersistentManager, or creates one that survives scene loads, so later
        // calls find the same manager.
        PersistentManager manager = Object.FindObjectOfType<PersistentManager>();
        if (!manager)
        {
            GameObject managerObject = new GameObject("PersistentManager");
            Object.DontDestroyOnLoad(managerObject);
            manager = managerObject.AddComponent<PersistentManager>();
        }
        return manager;
    }

    public override void Load(string profileId, LoadCallback callback)
    {
        Manager().LoadState(profileId, delegate(RequestResult result, UpdatePlayerStateRequest request)
        {
            State state = request.ResponseState;
            // A failed request or an empty response is reported as a missing profile would be:
            // false, the current schema and null blobs.
            if (result != RequestResult.Successful || state == null)
            {
                callback(false, PlayerProfile.kSchemaVersion, null);
                return;
            }

            Dictionary<string, string> blobs = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> entry in state.Data)
            {
                // A value that is not a string becomes a null blob under its page name.
                blobs[entry.Key] = entry.Value as string;
            }
            callback(true, state.Version, blobs);
        });
    }

    public override void Save(string profileId, int schemaVersion, Dictionary<string, string> blobs, PlayerProfile.SaveCallback callback)
    {
        // Each save sends a complete new state. PlayerProfile.SavePages passes every blob it holds
        // for this provider, not only the pages that changed.
        State state = PersistentManager.CreateState(profileId);
        state.Version = schemaVersion;
        foreach (KeyValuePair<string, string> entry in blobs)
        {
            state.Data[entry.Key] = entry.Value;
        }

        Manager().SaveState(state, delegate(RequestResult result, UpdatePlayerStateRequest request)
        {
            if (callback != null)
            {
                // Any result other than Successful counts as a failed save.
                callback(result == RequestResult.Successful);
            }
        });
    }
}
