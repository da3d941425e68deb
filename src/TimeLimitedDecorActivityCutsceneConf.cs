/*
 * Loads each house's cutscene for the completed state plus a cutscene per map type for the
 * incomplete state, then answers lookups by house id. Init builds a fixed array with one item per
 * row. GetCutsceneName scans that array, so Init must have filled it before any lookup, or the
 * array is null.
 */
using QuabeRex.Utils;
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TimeLimitedDecorActivityCutsceneConfItem
{
  public string houseId;
  public string complete;

  /// <summary>
  /// Keyed by the MapType value cast to int, as Init stores it and GetCutsceneName reads it.
  /// </summary>
  public Dictionary<int, string> incompleteCutScenes = new Dictionary<int, string>();
}

public class TimeLimitedDecorActivityCutsceneConf
{
  private static TimeLimitedDecorActivityCutsceneConf _instance;

  [SerializeField] TimeLimitedDecorActivityCutsceneConfItem[] _cutsceneConfItems;

  public static TimeLimitedDecorActivityCutsceneConf Instance {
    get {
      if (_instance == null) {
        _instance = new TimeLimitedDecorActivityCutsceneConf();
      }
      return _instance;
    }
  }

  public void Init()
  {

    string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityCutsceneConf.ToString();
    var config = GameConfig.Instance.GetConfig(configName);
    var jsonDict = config.dict;
    if (jsonDict != null) {
      if (jsonDict.Count != 1) {
        // Only logged; parsing continues with whichever top-level object enumerates first.
        MTDebug.LogError($"[限时装饰] Init: Config {configName} should has only one object");
      }
      var objEnumerator = jsonDict.GetEnumerator();
      objEnumerator.MoveNext();
      var gsList = objEnumerator.Current.Value.dict;

      if (gsList.Count > 0) {
        // Sized to the row count and filled in enumeration order through i, so every slot holds an
        // item once the loop ends.
        _cutsceneConfItems = new TimeLimitedDecorActivityCutsceneConfItem[gsList.Count];
        int i = 0;
        objEnumerator = gsList.GetEnumerator();
        while (objEnumerator.MoveNext()) {
          var jsonData = objEnumerator.Current.Value.dict;
          TimeLimitedDecorActivityCutsceneConfItem item = new TimeLimitedDecorActivityCutsceneConfItem();
          item.houseId = jsonData["HouseId"].s;
          item.complete = jsonData["Complete"].s;
          var incompleteEnumerator = jsonData["Incomplete"].dict.GetEnumerator();
          while (incompleteEnumerator.MoveNext()) {
            // Parsed without ignoring case, so the column names must match MapType names exactly;
            // an unknown name throws ArgumentException and stops Init.
            MapType mapType = (MapType)Enum.Parse(typeof(MapType), incompleteEnumerator.Current.Key);
            string cutsceneName = incompleteEnumerator.Current.Value.s;
            item.incompleteCutScenes[(int)mapType] = cutsceneName;
          }
          _cutsceneConfItems[i] = item;
          i++;
        }
      } else {
        MTDebug.LogError($"[限时装饰] {configName}表格为空");
      }
    } else {
      MTDebug.LogError($"[限时装饰] {configName}表格为空");
    }
  }

  /// <summary>
  /// Matches house ids case-insensitively. For complete, the first matching item's completed
  /// cutscene is returned. Otherwise the scan keeps going past matching items that lack this map
  /// type, so a later row with the same house id can still supply it; null means nothing matched.
  /// </summary>
  public string GetCutsceneName(string houseId, MapType mapType, bool complete)
  {
    for (int i = 0; i < _cutsceneConfItems.Length; i++) {
      var item = _cutsceneConfItems[i];
      if (item.houseId.Equals(houseId, StringComparison.OrdinalIgnoreCase)) {
        if (complete) {
          return item.complete;
        } else {
          if (item.incompleteCutScenes.ContainsKey((int)mapType)) {
            return item.incompleteCutScenes[(int)mapType];
          }
        }


      }
    }
    return null;
  }

}
