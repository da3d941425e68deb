/*
 * Keeps every value for one type K in a single JSON dictionary, stored in player prefs under K's
 * type name. Set reads, rewrites and saves the whole blob on each call, and Clear deletes it.
 */
using System;
using QuabeRex.Utils;

public static class PlayerPrefsUtils<K>
{
    public static void Set<T>(string key,T data)
    {
        string fileName = typeof(K).ToString();
        string json = MTPlayerPrefs.GetString(fileName, null);
        bool newFile = String.IsNullOrEmpty(json);
        MTJSONObject locData = newFile ? MTJSONObject.CreateDict() : MTJSON.Deserialize(json, true);
        locData.Add(key, data);
        json = MTJSON.Serialize(locData, true, false);
        MTPlayerPrefs.SetString(fileName, json);
        MTPlayerPrefs.Save();
    }

    public static T Get<T>(string key, T def =default(T))
    {
        string fileName = typeof(K).ToString();
        string json = MTPlayerPrefs.GetString(fileName, null);
        var locData = MTJSON.Deserialize(json, true);
        // When nothing is stored, or the key is missing below, def is returned; a value that is
        // found is cast straight to T.
        if (locData == null) {
            return def; 
        }
        var itor = locData.Get(key );
        if (itor == null) {
            return def;
        }
        return (T)itor.o;
    }

    public static void Clear(bool save =true)
    {
        string fileName = typeof(K).ToString();
        MTPlayerPrefs.DeleteKey(fileName);
        if (save) {
            MTPlayerPrefs.Save();
        }
    }
}
