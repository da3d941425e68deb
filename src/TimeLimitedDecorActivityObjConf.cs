/*
 * Loads one furniture object per row of the object table and finds objects by id. Each item
 * records its house, cost, priority, prerequisite object ids, the furniture ids it covers, and an
 * optional finish cutscene. The cutscene's asset path is built from the house id and the cutscene
 * name. Init clears the list first, so reloading replaces the contents.
 */
using QuabeRex.Utils;
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeLimitedDecorActivityObjConf
{
  private static TimeLimitedDecorActivityObjConf _instance;
  public List<TimeLimitedDecorActivityObjConfItem> objConfItems = new List<TimeLimitedDecorActivityObjConfItem>();


  public static TimeLimitedDecorActivityObjConf Instance {
    get {
      if (_instance == null) {
        _instance = new TimeLimitedDecorActivityObjConf();
      }
      return _instance;
    }
  }


  public void Init()
  {
    objConfItems.Clear();
    string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityObjConf.ToString();
    var config = GameConfig.Instance.GetConfig(configName);
    var jsonDict = config.dict;
    if (jsonDict != null) {
      if (jsonDict.Count != 1) {
        MTDebug.LogError($"[限时装饰] Init: Config {configName} should has only one object");
      }
      var objEnumerator = jsonDict.GetEnumerator();
      objEnumerator.MoveNext();
      var gsList = objEnumerator.Current.Value.dict;

      if (gsList.Count > 0) {
        objEnumerator = gsList.GetEnumerator();
        while (objEnumerator.MoveNext()) {
          var jsonData = objEnumerator.Current.Value;
          var confItem = new TimeLimitedDecorActivityObjConfItem(jsonData);
          objConfItems.Add(confItem);
        }
      } else {
        MTDebug.LogError($"[限时装饰] {configName}表格为空");
      }
    } else {
      MTDebug.LogError($"[限时装饰] {configName}表格为空");
    }
  }

  /// <summary>
  /// Case-insensitive linear scan where the first match wins; when nothing matches, including
  /// before Init, it logs an error and returns null.
  /// </summary>
  public TimeLimitedDecorActivityObjConfItem GetObjConfById(string objId)
  {
    for (int i = 0; i < objConfItems.Count; i++) {
      if (objConfItems[i].objectId.Equals(objId, StringComparison.OrdinalIgnoreCase)) {
        return objConfItems[i];
      }
    }
    MTDebug.LogError($"[限时装饰] 找不到ObjectId={objId}的家具配置");
    return null;
  }
}

[Serializable]
public class TimeLimitedDecorActivityObjConfItem
{
  public string objectId;
  public string[] furnitureIds;
  public string houseId;
  public int cost;
  public string[] preObjIds;
  public int priority;
  public bool needPlaySmokeAnim;
  public string editorIcon;
  public string finishCutscene;

  /// <summary>
  /// Example: houseId "H1" and finishCutscene "End" give ".../H1/End.prefab"; with no cutscene
  /// configured the name is empty, giving ".../H1/.prefab".
  /// </summary>
  public string finishCutscenePath {
    get {
      return string.Format("Assets/Art/AbResources/Cutscence/{0}/{1}.prefab", houseId, finishCutscene);
    }
  }

  public TimeLimitedDecorActivityObjConfItem(MTJSONObject jsonObj)
  {
    objectId = jsonObj["ObjectId"].s;
    houseId = jsonObj["HouseId"].s;
    cost = jsonObj["Cost"].i;
    priority = jsonObj["Priority"].i;
    // Only the exact value 1 means true; 0, 2 or any other number gives false.
    needPlaySmokeAnim = (jsonObj["NeedPlaySmokeAnim"].i == 1);
    // EditorIcon is optional; when the column is absent editorIcon stays null, unlike
    // finishCutscene below.
    if (jsonObj["EditorIcon"] != null)
      editorIcon = jsonObj["EditorIcon"].s;

    var preObjList = jsonObj["PreObjIds"].list;
    // Arrays are sized from the JSON lists, so an empty list gives an empty array, not null.
    preObjIds = new string[preObjList.Count];
    for (int i = 0; i < preObjList.Count; i++) {
      preObjIds[i] = preObjList[i].s;
    }

    var furnitureList = jsonObj["FurnitureIds"].list;
    furnitureIds = new string[furnitureList.Count];
    for (int i = 0; i < furnitureList.Count; i++) {
      furnitureIds[i] = furnitureList[i].s;
    }

    // A missing cutscene becomes an empty string rather than null, so finishCutscenePath still
    // formats without a null name.
    if (jsonObj["FinishCutscene"] != null)
      finishCutscene = jsonObj["FinishCutscene"].s;
    else
      finishCutscene = string.Empty;
  }
}
