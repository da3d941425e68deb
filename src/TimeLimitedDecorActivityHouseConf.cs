/*
 * Loads one item per row of the house table and answers lookups by house id or map type with
 * linear scans. Each item gets its map type by parsing its house id as a MapType name, so house
 * ids must be MapType names. Init clears the list first, so a reload replaces the items instead of
 * appending. The list exists from construction, so lookups before Init report no match instead of
 * throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

public class TimeLimitedDecorActivityHouseConf
{
  private static TimeLimitedDecorActivityHouseConf _instance;

  public List<TimeLimitedDecorActivityHouseConfItem> houseConfItems = new List<TimeLimitedDecorActivityHouseConfItem>();

  public static TimeLimitedDecorActivityHouseConf Instance {
    get {
      if (_instance == null) {
        _instance = new TimeLimitedDecorActivityHouseConf();
      }

      return _instance;
    }
  }

  public void Init()
  {
    houseConfItems.Clear();
    string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityHouseConf.ToString();
    var config = GameConfig.Instance.GetConfig(configName);
    var jsonDict = config.dict;
    if (jsonDict != null) {
      if (jsonDict.Count != 1) {
        // Only logged; the first top-level object enumerated is still used.
        MTDebug.LogError("[限时装饰] Init: Config should has only one object");
      }
      var objEnumerator = jsonDict.GetEnumerator();
      objEnumerator.MoveNext();
      var gsList = objEnumerator.Current.Value.dict;

      if (gsList.Count > 0) {
        objEnumerator = gsList.GetEnumerator();
        while (objEnumerator.MoveNext()) {
          var jsonData = objEnumerator.Current.Value;
          // Each row parses itself; if the constructor throws, Init stops and keeps only the items
          // added before it.
          var confItem = new TimeLimitedDecorActivityHouseConfItem(jsonData);
          houseConfItems.Add(confItem);
        }
      } else {
        MTDebug.LogError($"[限时装饰] {configName}表格为空");
      }
    } else {
      MTDebug.LogError($"[限时装饰] {configName}表格为空");
    }
  }

  /// <summary>
  /// Case-insensitive linear scan; the first match wins when ids repeat, and null means no match.
  /// </summary>
  public TimeLimitedDecorActivityHouseConfItem GetHouseConfById(string id)
  {
    for (int i = 0; i < houseConfItems.Count; i++) {
      if (houseConfItems[i].houseId.Equals(id, StringComparison.OrdinalIgnoreCase)) {
        return houseConfItems[i];
      }
    }
    return null;
  }

  public bool Contains(string houseId)
  {
    for (int i = 0; i < houseConfItems.Count; i++) {
      if (houseConfItems[i].houseId.Equals(houseId, StringComparison.OrdinalIgnoreCase)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// True when any item's house id parsed to this map type.
  /// </summary>
  public bool Contains(MapType mapType)
  {
    for (int i = 0; i < houseConfItems.Count; i++) {
      if (houseConfItems[i].mapType == mapType) {
        return true;
      }
    }
    return false;
  }
}
/// <summary>
/// One row of the house table: string columns copied as they are, plus a map type derived from the
/// house id.
/// </summary>
[Serializable]
public class TimeLimitedDecorActivityHouseConfItem
{
  public string houseId;
  public MapType mapType;
  public string mailKeyImageName;
  public string houseNameKey;
  public string houseDescKey;
  public string houseMoodImageName;
  public string houseUnlockEmailTitleKey;
  public string houseUnlockEmailContentKey;

  public TimeLimitedDecorActivityHouseConfItem(MTJSONObject jsonData)
  {
    houseId = jsonData["HouseId"].s;
    mailKeyImageName = jsonData["MailKeyImageName"].s;
    houseNameKey = jsonData["HouseNameKey"].s;
    houseDescKey = jsonData["HouseDescKey"].s;
    houseMoodImageName = jsonData["HouseMoodImageName"].s;
    houseUnlockEmailContentKey = jsonData["HouseUnlockEmailContentKey"].s;
    houseUnlockEmailTitleKey = jsonData["HouseUnlockEmailTitleKey"].s;
    // The ignoreCase flag lets "island" match a MapType member named Island; a house id that names
    // no member throws ArgumentException.
    mapType = (MapType)Enum.Parse(typeof(MapType), houseId, true);
  }
}
