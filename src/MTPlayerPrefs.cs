using System.IO;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The game's own preferences: a JSON dict kept in PlayerPrefs.db in the save folder (one of the files
/// LocalDataUploadManager uploads), read on first use in that folder and written by Save.
/// </summary>
public static class MTPlayerPrefs
{
    private static MTJSONObject _data;
    private static string _loadedFrom;

    public static string path
    {
        get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.db"); }
    }

    /// <summary>The file is kept plain, so it has no cryptor.</summary>
    public static IFileCryptor GetCryptor()
    {
        return null;
    }

    private static MTJSONObject Data
    {
        get
        {
            if (_data == null || _loadedFrom != path)
            {
                _loadedFrom = path;
                _data = MTJSON.Deserialize(FileUtil.SafeReadAllText(path, GetCryptor()));
                if (_data == null || !_data.isDict)
                {
                    _data = MTJSONObject.CreateDict();
                }
            }
            return _data;
        }
    }

    public static bool HasKey(string key)
    {
        return Data.Get(key) != null;
    }

    public static void DeleteKey(string key)
    {
        Data.Remove(key);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return Data.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        Data.Set(key, value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return Data.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        Data.Set(key, value);
    }

    public static void Save()
    {
        FileUtil.SafeWriteAllText(path, Data.ToString(), GetCryptor());
    }
}
