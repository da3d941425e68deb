using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The areas of the home maps, read from the table "AreaConfig" (columns as KeyAreaConfigEnum
/// names them): order, active (the task that opens the area), mapType (the map's MapType name). items are in order; a map's entrance (mapEntrance) is
/// its first area, the one whose opening opens the map.
/// </summary>
public class AreaConfig
{
    private const string CONFIG_NAME = "AreaConfig";

    private static readonly MapType[] NormalMaps = { global::MapType.House, global::MapType.Island, global::MapType.Downtown };
    private static readonly MapType[] ActivityMaps = { global::MapType.BeachParty, global::MapType.Halloween };

    private static AreaConfig _instance;

    public List<AreaItem> items = new List<AreaItem>();
    public Dictionary<string, AreaItem> itemDic = new Dictionary<string, AreaItem>();
    /// <summary>map type name -> the map's first area</summary>
    public Dictionary<string, AreaItem> mapEntrance = new Dictionary<string, AreaItem>();

    private AreaConfig()
    {
    }

    public static AreaConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AreaConfig();
            }
            return _instance;
        }
    }

    /// <summary>The maps of the story: house, island, downtown.</summary>
    public static bool IsNormalMap(MapType mapType)
    {
        return System.Array.IndexOf(NormalMaps, mapType) >= 0;
    }

    /// <summary>The maps of the beach party and Halloween events.</summary>
    public static bool IsActivityMap(MapType mapType)
    {
        return System.Array.IndexOf(ActivityMaps, mapType) >= 0;
    }

    /// <summary>The houses of the time-limited decor activity (house1 …).</summary>
    public static bool IsTimeLimitedDecorMap(MapType mapType)
    {
        return mapType >= global::MapType.house1 && mapType <= global::MapType.house8;
    }

    /// <summary>The asset bundles that entering a map needs: those of its rooms and the map's own.</summary>
    public static string[] GetAllNeedRoomAbs(MapType mapType)
    {
        var result = new List<string>();
        string name = mapType.ToString();
        foreach (var item in Current.items)
        {
            string[] abs;
            if (item.MapType == name && RoomAbInfo.roomAbs.TryGetValue(item.id, out abs))
            {
                result.AddRange(abs);
            }
        }
        string[] mapAbs;
        if (RoomAbInfo.AB_ALL_NESSARY_NAMES.TryGetValue(name, out mapAbs))
        {
            result.AddRange(mapAbs);
        }
        return result.ToArray();
    }

    public AreaItem GetItem(string id)
    {
        AreaItem item;
        return id != null && itemDic.TryGetValue(id, out item) ? item : null;
    }

    public bool IsEntrance(AreaItem item)
    {
        AreaItem entrance;
        return item != null && mapEntrance.TryGetValue(item.MapType, out entrance) && entrance == item;
    }

    /// <summary>Whether an area before this one on its map still misses its art.</summary>
    public bool IsFrontAssetsMissing(AreaItem item)
    {
        foreach (var other in items)
        {
            if (other == item)
            {
                return false;
            }
            if (other.MapType == item.MapType && other.HasUnlockMissingAsset())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Reads the table again, replacing what was read before.</summary>
    public void Init(bool loadFormConfFile = false)
    {
        items.Clear();
        itemDic.Clear();
        mapEntrance.Clear();

        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, loadFormConfFile);
        if (rows == null)
        {
            return;
        }
        foreach (var pair in rows.dict)
        {
            MTJSONObject json = pair.Value;
            AreaItem item = new AreaItem(pair.Key);
            item.order = json.GetInt(KeyAreaConfigEnum.order.ToString());
            item.activeTask = json.GetString(KeyAreaConfigEnum.active.ToString(), string.Empty);
            item.MapType = json.GetString(KeyAreaConfigEnum.mapType.ToString(), global::MapType.House.ToString());
            items.Add(item);
            itemDic.Add(item.id, item);
        }
        // A stable sort by order: areas of equal order keep the table's order.
        var sorted = new List<AreaItem>(items);
        items.Clear();
        for (int i = 0; i < sorted.Count; i++)
        {
            int at = items.FindIndex(other => other.order > sorted[i].order);
            items.Insert(at < 0 ? items.Count : at, sorted[i]);
        }
        foreach (var item in items)
        {
            if (!mapEntrance.ContainsKey(item.MapType))
            {
                mapEntrance.Add(item.MapType, item);
            }
        }
    }
}
