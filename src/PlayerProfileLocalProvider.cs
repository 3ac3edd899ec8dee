/*
 * Reads and writes a profile file synchronously. Read serves both the PlayerProfile constructor
 * and Load, and Save calls its callback before it returns. A missing or unparsable file counts as
 * no profile, and a failed write is logged and reported rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SellariaMiniJSON;
using UnityEngine;

/// <summary>
/// Keeps each profile as one JSON file under Application.persistentDataPath:
/// {"v": schema version, "p": {page name: page blob}}. Answers at once.
/// </summary>
public class PlayerProfileLocalProvider : PlayerProfileProvider
{
    public static string GetPath(string profileId)
    {
        // The id goes into the file name unchanged: profile id abc gives PlayerProfile_abc.json in
        // the persistent data folder.
        return Path.Combine(Application.persistentDataPath, "PlayerProfile_" + profileId + ".json");
    }

    public static bool Read(string profileId, out int schemaVersion, out Dictionary<string, string> blobs)
    {
        // The out values are set first, so both failure returns leave the current schema version
        // and null blobs.
        schemaVersion = PlayerProfile.kSchemaVersion;
        blobs = null;

        string path = GetPath(profileId);
        if (!File.Exists(path))
        {
            return false;
        }

        Dictionary<string, object> data = Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
        if (data == null)
        {
            Debug.LogWarning("Unreadable profile file " + path);
            return false;
        }

        // A file without "v" reads as written by the current schema.
        schemaVersion = PersistentDataHelper.GetInt(data, "v", PlayerProfile.kSchemaVersion);
        // Save wrote each page blob as a string, so "p" is read back as a string dictionary.
        blobs = PersistentDataHelper.GetDictionary<string>(data, "p");
        return true;
    }

    public override void Load(string profileId, LoadCallback callback)
    {
        int schemaVersion;
        Dictionary<string, string> blobs;
        bool success = Read(profileId, out schemaVersion, out blobs);
        callback(success, schemaVersion, blobs);
    }

    public override void Save(string profileId, int schemaVersion, Dictionary<string, string> blobs, PlayerProfile.SaveCallback callback)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["v"] = schemaVersion;
        data["p"] = blobs;

        bool success = true;
        try
        {
            string path = GetPath(profileId);
            // Makes sure the folder exists before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, Json.Serialize(data));
        }
        catch (Exception e)
        {
            Debug.LogError("Could not save profile " + profileId + ": " + e.Message);
            success = false;
        }

        if (callback != null)
        {
            callback(success);
        }
    }
}
