using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The map characters' walking, read from the table "CharactorConfig" (columns as
/// KeyCharactorConfigEnum names them): defaultWalk, and the lists walks, walkStartTasks,
/// walkEndTasks, one entry a move animation set and the tasks between which it is used. A
/// character is loaded on the map only when it has a row here.
/// </summary>
public class CharactorConfig
{
    private const string CONFIG_NAME = "CharactorConfig";

    private static CharactorConfig _instance;

    private readonly Dictionary<string, CharactorConfigItem> _items = new Dictionary<string, CharactorConfigItem>();

    private CharactorConfig()
    {
    }

    public static CharactorConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorConfig();
            }
            return _instance;
        }
    }

    public bool ContainsId(string id)
    {
        return id != null && _items.ContainsKey(id);
    }

    public CharactorConfigItem GetItem(string id, bool logMissing)
    {
        CharactorConfigItem item;
        if (id != null && _items.TryGetValue(id, out item))
        {
            return item;
        }
        if (logMissing)
        {
            MTDebug.LogError("[CharactorConfig] GetItem not found id = " + id);
        }
        return null;
    }

    /// <summary>Reads the table again, replacing what was read before.</summary>
    public void Init(bool loadFormConfFile = false)
    {
        _items.Clear();
        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, loadFormConfFile);
        if (rows == null)
        {
            return;
        }
        foreach (var pair in rows.dict)
        {
            MTJSONObject json = pair.Value;
            CharactorConfigItem item = new CharactorConfigItem(pair.Key);
            item.defaultWalk = json.GetString(KeyCharactorConfigEnum.defaultWalk.ToString(), string.Empty);
            item.walks = ConfigTableUtil.ReadStrings(json, KeyCharactorConfigEnum.walks.ToString());
            item.walkStartTasks = ConfigTableUtil.ReadStrings(json, KeyCharactorConfigEnum.walkStartTasks.ToString());
            item.walkEndTasks = ConfigTableUtil.ReadStrings(json, KeyCharactorConfigEnum.walkEndTasks.ToString());
            _items.Add(item.id, item);
        }
    }
}
