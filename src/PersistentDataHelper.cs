/*
 * Typed readers for dictionaries produced by the JSON parser, each returning a default when the
 * key is missing or its value is null. Number handling follows the parser's boxed types: integers
 * are read as Int64 and fractions as double, and GetFloat and GetBool accept either form.
 * DateTimes are stored as tick counts. Lists, dictionaries and PlayerProfileData maps are rebuilt
 * element by element.
 */
using System;
using System.Collections.Generic;

public class PersistentDataHelper
{
    /// <summary>
    /// An Int64 is narrowed to int and then widened to float, so 3 becomes 3.0f. Any other value
    /// must be a boxed double; for example, 0.25 becomes 0.25f.
    /// </summary>
    public static float GetFloat(Dictionary<string, object> dictionary, string key, float defaultValue = 0.0f)
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            if(getObj is Int64)
            {
                return (int)(Int64)getObj;
            }
            else
            {
                return (float)(double)getObj;
            }            
        }

        return defaultValue;
    }
    
    public static int GetInt(Dictionary<string, object> dictionary, string key, int defaultValue = 0)
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            // Throws an invalid cast unless the value is a boxed Int64, and values beyond int
            // range lose their high bits.
            return (int)(Int64)getObj;
        }

        return defaultValue;
    }

    public static bool GetBool(Dictionary<string, object> dictionary, string key, bool defaultValue = false)
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            // Numeric flags count as true when non-zero, so 0 reads false while 1 or 5 read true.
            if(getObj is Int64)
            {
                return (Int64)getObj != 0;
            }
            else            
            {
                return (bool)getObj;
            }                
        }

        return defaultValue;
    }

    public static Int64 GetLong(Dictionary<string, object> dictionary, string key, Int64 defaultValue = 0)
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            return (Int64)getObj;
        }

        return defaultValue;
    }

    public static string GetString(Dictionary<string, object> dictionary, string key, string defaultValue = "")
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            // The value must be a string; another type, such as a number, makes the cast throw.
            return (string)getObj;
        }

        return defaultValue;
    }

    public static DateTime GetDateTime(Dictionary<string, object> dictionary, string key)
    {
        // -1 doubles as the missing-key marker, so a stored -1 also yields the default.
        Int64 dataToParse =  GetLong(dictionary, key, -1);
        if (dataToParse == -1)
        {
            return DateTime.MinValue;
        }
        else
        {
            // The value is a tick count, and ticks outside DateTime's range make the constructor
            // throw.
            return new DateTime(dataToParse);
        }
    }

    public static DateTime GetDateTime(Dictionary<string, object> dictionary, string key, DateTime defaultValue)
    {
        Int64 dataToParse =  GetLong(dictionary, key, -1);
        if (dataToParse == -1)
        {
            return defaultValue;
        }
        else
        {
            return new DateTime(dataToParse);
        }
    }
    
    public static List<T> GetList<T>(Dictionary<string, object> dictionary, string key)
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            // A value that is not a List<object> becomes null through 'as', and DeserializeList
            // then returns an empty list.
            return DeserializeList<T>(getObj as List<object>);
        }

        return new List<T>();
    }

    public static Dictionary<string, T> GetDictionary<T>(Dictionary<string, object> dictionary, string key)
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            return DeserializeDictionary<T>(getObj as Dictionary<string, object>);         
        }
        
        return new Dictionary<string, T>();
    }   

    
    public static Dictionary<string, T> GetPlayerProfileDataDictionary<T>(Dictionary<string, object> dictionary, string key) where T : PlayerProfileData, new()
    {
        object getObj;
        if (dictionary.TryGetValue(key, out getObj) && getObj != null)
        {
            return DeserializePlayerProfileDataDictionary<T>(getObj as Dictionary<string, object>);
        }
        
        return new Dictionary<string, T>();
    }  
    
    /// <summary>
    /// Each value's Serialize runs first so that its Data.Data holds the current fields before it
    /// is placed in the result.
    /// </summary>
    public static Dictionary<string, object> SerializePlayerProfileDataDictionary<T>(Dictionary<string, T> dictionary) where T : PlayerProfileData
    {
        Dictionary<string, object> serializedData = new Dictionary<string, object>();
            
        foreach(KeyValuePair<string, T> entry in dictionary)
        {
            entry.Value.Serialize();
            
            serializedData[entry.Key] = entry.Value.Data.Data;
        }

        return serializedData;
    }    

    static Dictionary<string, T> DeserializePlayerProfileDataDictionary<T>(Dictionary<string, object> data) where T : PlayerProfileData, new()
    {
        Dictionary<string, T> deserializedData = new Dictionary<string, T>();

        if(data != null)
        {   
            foreach(KeyValuePair<string, object> entry in data)
            {
                T playerProfileData = new T();
                // The raw entry is attached before Deserialize is called, and an entry that is not
                // a dictionary is attached as null.
                playerProfileData.Data.Data = entry.Value as Dictionary<string, object>;
                playerProfileData.Deserialize();
                deserializedData[entry.Key] = playerProfileData;
            }
        }

        return deserializedData;
    }
    
    static List<T> DeserializeList<T>(List<object> data)
    {
        List<T> deserializedData = new List<T>();

        if(data != null)
        {
            for(int i = 0; i < data.Count; ++i)
            {
                // Convert.ChangeType turns, for example, a boxed Int64 5 into the int 5 when T is
                // int; elements that cannot convert throw.
                deserializedData.Add((T)Convert.ChangeType(data[i], typeof(T)));
            }
        }

        return deserializedData;
    }

    static Dictionary<string, T> DeserializeDictionary<T>(Dictionary<string, object> data)
    {
        Dictionary<string, T> deserializedData = new Dictionary<string, T>();

        if(data != null)
        {   
            foreach(KeyValuePair<string, object> entry in data)
            {                
                // Add cannot hit a duplicate here because the source keys are already unique.
                deserializedData.Add(entry.Key, (T)Convert.ChangeType(entry.Value, typeof(T)));                
            }
        }

        return deserializedData;
    }
}
