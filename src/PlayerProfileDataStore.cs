/*
 * Wraps one MiniJSON-shaped dictionary. Put stores values as given, and the Grab calls read them
 * back through PersistentDataHelper, with a default for scalar types. HomePlayerProfilePage and
 * PlayerProfileData give Data a new dictionary before their PutData runs, so after a save the
 * store holds only what that PutData wrote.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The key/value form of a page or of a PlayerProfileData entry, as MiniJSON reads and writes it.
/// The Grab calls return the default for a missing key (see PersistentDataHelper).
/// </summary>
public class PlayerProfileDataStore
{
    public Dictionary<string, object> Data = new Dictionary<string, object>();

    public void Put(string key, object value)
    {
        // Overwrites any earlier value under the same key.
        Data[key] = value;
    }

    public void PutPlayerProfileDataDictionary<T>(string key, Dictionary<string, T> dictionary) where T : PlayerProfileData
    {
        // The entries are stored in the serialized form PersistentDataHelper makes of them.
        // GrabPlayerProfileDataDictionary reads them back under the same key.
        Data[key] = PersistentDataHelper.SerializePlayerProfileDataDictionary<T>(dictionary);
    }

    public int GrabInt(string key, int defaultValue)
    {
        return PersistentDataHelper.GetInt(Data, key, defaultValue);
    }

    public long GrabLong(string key, long defaultValue)
    {
        return PersistentDataHelper.GetLong(Data, key, defaultValue);
    }

    public float GrabFloat(string key, float defaultValue)
    {
        return PersistentDataHelper.GetFloat(Data, key, defaultValue);
    }

    public bool GrabBool(string key, bool defaultValue)
    {
        return PersistentDataHelper.GetBool(Data, key, defaultValue);
    }

    public string GrabString(string key, string defaultValue)
    {
        return PersistentDataHelper.GetString(Data, key, defaultValue);
    }

    public DateTime GrabDateTime(string key, DateTime defaultValue)
    {
        return PersistentDataHelper.GetDateTime(Data, key, defaultValue);
    }

    public List<T> GrabList<T>(string key)
    {
        return PersistentDataHelper.GetList<T>(Data, key);
    }

    public Dictionary<string, T> GrabDictionary<T>(string key)
    {
        return PersistentDataHelper.GetDictionary<T>(Data, key);
    }

    /// <summary>
    /// Gives back new entry objects built by PersistentDataHelper from the stored form, hence the
    /// new() constraint.
    /// </summary>
    public Dictionary<string, T> GrabPlayerProfileDataDictionary<T>(string key) where T : PlayerProfileData, new()
    {
        return PersistentDataHelper.GetPlayerProfileDataDictionary<T>(Data, key);
    }
}
