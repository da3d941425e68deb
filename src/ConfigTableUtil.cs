using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Reading of the map's tables as their sibling configs read them: the table's one root object,
/// whose entries are the rows by id, from the packed config (GameConfig) or, in the editor, from
/// the table's file.
/// </summary>
public static class ConfigTableUtil
{
    /// <summary>The rows of a table by id; null, with an error logged, when it is missing.</summary>
    public static MTJSONObject ReadRows(string configName, bool loadFormConfFile)
    {
        Dictionary<string, MTJSONObject> data = null;
        if (loadFormConfFile)
        {
            var json = MTJSON.Deserialize(FileUtil.ReadAllText(GameConfig.GetEditorConfigPath(configName)), true);
            data = json == null ? null : json.dict;
        }
        else
        {
            data = GameConfig.GetConfigCompeleteScene(configName);
        }
        if (data == null || data.Count == 0)
        {
            MTDebug.LogError("[" + configName + "] Init Config is null");
            return null;
        }
        if (data.Count != 1)
        {
            MTDebug.LogError("[" + configName + "] Init Config should has only one object.");
        }
        var root = data.GetEnumerator();
        root.MoveNext();
        MTJSONObject rows = root.Current.Value;
        if (rows == null || !rows.isDict)
        {
            MTDebug.LogError("[" + configName + "] Init Config has no items.");
            return null;
        }
        return rows;
    }

    /// <summary>
    /// A column holding one string, a list of them, or nothing. With skipEmpty, empty entries are
    /// left out; else they stay, as "", so that parallel columns keep their places.
    /// </summary>
    public static List<string> ReadStrings(MTJSONObject json, string key, bool skipEmpty = false)
    {
        var result = new List<string>();
        MTJSONObject value = json.Get(key);
        if (value == null || value.isNull)
        {
            return result;
        }
        if (value.isList)
        {
            foreach (var entry in value.list)
            {
                string s = entry == null || entry.s == null ? string.Empty : entry.s;
                if (!skipEmpty || s.Length > 0)
                {
                    result.Add(s);
                }
            }
        }
        else if (!string.IsNullOrEmpty(value.s) || !skipEmpty)
        {
            result.Add(value.s ?? string.Empty);
        }
        return result;
    }
}
