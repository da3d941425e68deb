/*
 * Holds per-map-type string settings loaded from the "MapConfig" game config behind a lazily
 * created singleton. Init clears the three dictionaries and takes the first entry of the loaded
 * config. It then adds each item in that entry under the item's MapType string. Str2MapType turns
 * such a name into the MapType enum.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class MapConfig
{
    static MapConfig _instance;
    /// <summary>
    /// The instance is created on first access, but its dictionaries stay empty until Init is
    /// called.
    /// </summary>
    public static MapConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MapConfig();
            }
            return _instance;
        }
    }

    public Dictionary<string, string> CarRacingMapPos = new Dictionary<string, string>();
    public Dictionary<string, string> CarRacingHideMapGO = new Dictionary<string, string>();
    public Dictionary<string, string> BonusLevelMapAnimalArea = new Dictionary<string, string>();

    private void Clear()
    {
        CarRacingMapPos.Clear();
        CarRacingHideMapGO.Clear();
        BonusLevelMapAnimalArea.Clear();
    }
    private void AddData(MTJSONObject data)
    {
        string key = data.GetString("MapType", string.Empty);
        // Dictionary.Add throws on a duplicate key, so two items with the same MapType, or two
        // without one (both keyed by the empty string), stop loading partway.
        CarRacingMapPos.Add(key, data.GetString("CarRacingMapPos", string.Empty));
        CarRacingHideMapGO.Add(key, data.GetString("CarRacingHideMapGO", string.Empty));
        BonusLevelMapAnimalArea.Add(key, data.GetString("BonusLevelMapAnimalArea", string.Empty));
    }
    public void Init()
    {
        // Clearing first lets Init be re-run without the previous keys colliding in Add.
        Clear();
        var configName = "MapConfig";
        var tmpData = GameConfig.GetConfigCompeleteScene(configName);
        if (tmpData != null)
        {
            // A count other than one is only logged, and loading continues with whichever entry
            // the enumerator yields first.
            if (tmpData.Count != 1)
            {
                MTDebug.LogError("[MapConfig] Init ObjectConfig should has only one object.");
            }

            var tmpEnumerator = tmpData.GetEnumerator();
            tmpEnumerator.MoveNext();
            var kv = tmpEnumerator.Current;
            var scene = kv.Value.dict;
            if (scene.Count > 0)
            {
                tmpEnumerator = scene.GetEnumerator();
                while (tmpEnumerator.MoveNext())
                {
                    AddData(tmpEnumerator.Current.Value);
                }
            }
            else
            {
                MTDebug.LogError("[MapConfig] Init ObjectConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[MapConfig] Init ObjectConfig is null");
        }
    }

    public static MapType Str2MapType(string mapName)
    {
        // Enum.Parse is case-sensitive here and throws for a name that matches no MapType member.
        return (MapType)System.Enum.Parse(typeof(MapType), mapName);
    }

}
