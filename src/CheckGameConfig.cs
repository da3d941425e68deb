/*
 * Runs a consistency check across the AreaConfig, ObjectConfig and SkinConfig tables and the
 * HopEnv scene hierarchy, logging each mismatch as an error and carrying on. GetDataDic loads one
 * table and flattens its single top-level entry into a row-name-to-row map. CheckAreaId builds
 * lookup dictionaries from the three tables. It then checks that each MapEnviromentObject under
 * HopEnv sits beneath the child named after its area plus "Prefab", that no skin's area comes
 * before its objects' areas, and that each skin icon sprite loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class CheckGameConfig
{
    /// <summary>
    /// IngameConfig/AreaConfig  表 有点时候会出问题注意检查
    /// </summary>
    public static void CheckAreaId()
    {
        Dictionary<string, int> areaDic = new Dictionary<string, int>();
        Dictionary<string, string> objDic = new Dictionary<string, string>();
        Dictionary<string, string> skinDic = new Dictionary<string, string>();
        Dictionary<string, string> skinIconDic = new Dictionary<string, string>();
        Dictionary<string, List<string>> skinObjDic = new Dictionary<string, List<string>>();

        Dictionary<string, MTJSONObject> jsonDic = GetDataDic("AreaConfig");
        foreach (string area in jsonDic.Keys)
        {
            // Area name maps to its order number, which the skin check uses to tell how far along
            // one area is compared with another.
            areaDic.Add(area, jsonDic[area].GetInt("order"));
        }

        Dictionary<string, MTJSONObject> objdicJson = GetDataDic("ObjectConfig");
        foreach (string objName in objdicJson.Keys)
        {
            objDic.Add(objName, objdicJson[objName].GetString("areaId"));
        }

        Dictionary<string, MTJSONObject> skinDicJson = GetDataDic("SkinConfig");
        foreach (string skinName in skinDicJson.Keys)
        {
            skinDic.Add(skinName, skinDicJson[skinName].GetString("areaId"));
            skinIconDic.Add(skinName, skinDicJson[skinName].GetString("icon"));
            List<string> objList = new List<string>();
            // The "objs" field must be a JSON array; the string value of each element is collected
            // as an object name.
            List<MTJSONObject> _objList = skinDicJson[skinName].Get("objs").list;
            foreach (MTJSONObject obj in _objList)
            {
                objList.Add(obj.s);
            }
            skinObjDic.Add(skinName, objList);
        }

        // The scene must contain an object named HopEnv; every checked object is found beneath it.
        GameObject hopenv = GameObject.Find("HopEnv");
        foreach (MapEnviromentObject item in hopenv.GetComponentsInChildren<MapEnviromentObject>())
        {
            string objName = item.name;
            string zoneName = null;
            if (objDic.ContainsKey(objName))
            {
                zoneName = objDic[objName];
            }
            if (zoneName == null)
            {
                Debug.LogError(string.Format("Object表中 Object(\"{0}\") 在 Hopenv 对应的路径下找不到", objName));
                continue;
            }
            // Walks up the parents until reaching a direct child of HopEnv, whose name must equal
            // the object's areaId plus "Prefab"; for example, an object with areaId "A" must sit
            // somewhere under "APrefab".
            Transform loop = item.transform;
            while (true)
            {
                if (loop.parent == hopenv.transform)
                {
                    if (zoneName + "Prefab" != loop.name)
                    {
                        Debug.LogError(string.Format("Object表中 Object(\"{0}\") 在 areaId 与HOPENV 下的 路径不相符 ", objName));
                    }
                    break;
                }
                loop = loop.parent;
                // Reaching the root without meeting a direct child of HopEnv means the object was
                // not nested inside an area child.
                if (loop == null)
                {
                    Debug.LogError("异常情况!!!!!");
                    break;
                }
            }

        }


        foreach (var skin in skinDic.Keys)
        {
            // A skin with no objects cannot be placed against any area, so it is logged and
            // skipped.
            if (skinObjDic[skin].Count == 0)
            {
                Debug.LogError(string.Format("皮肤\"{0}\"的 物品 为空", skin));
                continue;
            }
            // Finds the object whose area has the highest order, keeping that area's id for the
            // log message.
            int maxObjIndex = int.MinValue;
            string maxObjAreaId = string.Empty;

            foreach (var obj in skinObjDic[skin])
            {
                if (!objDic.ContainsKey(obj))
                {
                    Debug.LogError(string.Format("皮肤的Obj(\"{0}\") , 的obj(\"{1}\")没有在 Object表中找到", skin, obj));
                    continue;
                }
                string objAreaId = objDic[obj];
                // An object areaId that is missing from AreaConfig throws KeyNotFoundException
                // here instead of being logged.
                int objIndex = areaDic[objAreaId];
                if (objIndex > maxObjIndex)
                {
                    maxObjIndex = objIndex;
                    maxObjAreaId = objAreaId;
                }
            }
            string skinAreaId = skinDic[skin];
            int dao = areaDic[skinAreaId];
            // Skins in the Entrance area or an earlier one are exempt; otherwise the skin's area
            // must be no earlier than the latest object area, e.g. Entrance 0, skin area 3,
            // objects up to 5 logs an error.
            if (dao > areaDic["Entrance"] && dao < maxObjIndex)
            {
                Debug.LogError(string.Format("皮肤\"{0}\"的area({1}) 在物品所在area({2})之前", skin, skinAreaId, maxObjAreaId));
            }
        }

        foreach (var item in skinDic.Keys)
        {
            string areaId = skinDic[item];
            // The icon is looked up under a path of the skin's areaId and its icon name, separated
            // by a slash.
            Sprite sprite = AssetUtility.CreateSkinImage(areaId + "/" + skinIconDic[item]);
            if (sprite == null)
            {
                Debug.LogError("此皮肤找不到icon           " + areaId + "/" + skinIconDic[item]);
            }
        }

    }

    /// <summary>
    /// Returns the rows of the named config keyed by row name; on a null or empty config it logs
    /// and returns an empty dictionary.
    /// </summary>
    private static Dictionary<string, MTJSONObject> GetDataDic(string _configName)
    {
        Dictionary<string, MTJSONObject> _dataDic = new Dictionary<string, MTJSONObject>();
        string configName = _configName;
        Dictionary<string, MTJSONObject> serverJson = null;

        serverJson = GameConfig.GetConfigCompeleteScene(configName);
        if (serverJson != null) {
            // A count other than one is only logged; the first entry the enumerator yields is
            // still used.
            if (serverJson.Count != 1) {
                MTDebug.LogError("[" + configName + "] Init ObjectConfig should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator e = serverJson.GetEnumerator();
            e.MoveNext();
            Dictionary<string, MTJSONObject> dic = e.Current.Value.dict;
            if (dic.Count > 0) {
                e = dic.GetEnumerator();
                while (e.MoveNext()) {
                    MTJSONObject obj = e.Current.Value;
                    _dataDic.Add(e.Current.Key, obj);
                }

            } else {
                MTDebug.LogError("[" + configName + "] Init ObjectConfig has no items.");
            }

        } else {
            MTDebug.LogError("[" + configName + "] Init ObjectConfig is null");
        }
        return _dataDic;
    }
}   
