/*
 * Caches the JSON list of all activity configs and saves it to activity_conf.db under the app's
 * persistent data path. Lookups scan the list one entry at a time, by activityID or by type name.
 * Serialize merges each running controller's current config into the list, replacing entries with
 * the same activityID, and then writes the file. Deserialize loads that file and falls back to an
 * empty list when nothing usable is read.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// 所有活动的PB数据缓存
/// </summary>
public class ActivityConfigDataModel
{
    /// <summary>
    /// 所有活动数据
    /// </summary>
    public MTJSONObject Data { get; set; }
    
    /// <summary>
    /// 通过活动id获取某个活动数据
    /// </summary>
    /// <param name="activityId"></param>
    /// <returns></returns>
    public MTJSONObject GetActivityConfById(int activityId)
    {
        // Returns the first entry whose activityID matches. Entries without the key are compared
        // using the -1 fallback passed here.
        List<MTJSONObject> list = Data.list;
        for (int i = 0; i < list.Count; i++)
        {
            MTJSONObject conf = list[i];
            int id = conf.GetInt("activityID", -1);
            if (id == activityId)
            {
                return conf;
            }
        }
        return null;
    }

    /// <summary>
    /// 通过活动类型获取某类活动数据
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public Dictionary<int, MTJSONObject> GetAllActivityConfOfType(ActivityType type)
    {
        // Returns null, not an empty dictionary, when no data is loaded.
        if (Data != null)
        {
            string keyName = type.ToString();
            var resultConfs = new Dictionary<int, MTJSONObject>();
            List<MTJSONObject> list = Data.list;
            for (int i = 0; i < list.Count; i++)
            {
                MTJSONObject conf = list[i];
                string typeName = conf.GetString("type", string.Empty);
                // The type string is compared with the enum name ignoring case, so
                // "timelimiteddecor" matches ActivityType.TimeLimitedDecor.
                if (keyName.Equals(typeName, StringComparison.CurrentCultureIgnoreCase))
                {
                    int id = conf.GetInt("activityID", -1);
                    // Ids of zero or below, including the -1 fallback, are skipped. When an id
                    // repeats, the later entry wins.
                    if (id > 0)
                    {
                        resultConfs[id] = conf;
                    }
                }
            }
            
            return resultConfs;
        }
        return null;
    }

    /// <summary>
    /// 保存到硬盘
    /// </summary>
    public void Serialize()
    {
        if (Data == null)
        {
            Data = MTJSONObject.CreateList();
        }
        
        if (ActivityManager.Instance != null && ActivityManager.Instance.AllActivityStructs != null && ActivityManager.Instance.AllActivityStructs.Count > 0)
        {
            foreach(var activityStruct in ActivityManager.Instance.AllActivityStructs)
            {
                if (activityStruct == null || activityStruct.actController == null)
                    continue;
                //检测是否有了，有则更新,没有则append
                MTJSONObject activityConfJson = activityStruct.actController.GetConfig().SerializeToJson();
                List<MTJSONObject> list = Data.list;
                // Walking backwards keeps the indices valid while removing. Every entry with the
                // same id is dropped, and then the fresh JSON is appended at the end of the list.
                for (int i = list.Count - 1; i >= 0 ; i--)
                {
                    if (list[i].GetInt("activityID", 0) == activityConfJson.GetInt("activityID", 0))
                    {
                        list.RemoveAt(i);
                    }
                }
                Data.Add(activityConfJson);
            }
        }
        var serializePath = Application.persistentDataPath + "/activity_conf.db";
        FileUtil.SafeWriteAllText(serializePath, Data.ToString());
    }

    /// <summary>
    /// 从硬盘获取
    /// </summary>
    public void Deserialize()
    {
        // Reads the same path that Serialize writes.
        var serializePath = Application.persistentDataPath + "/activity_conf.db";
        var textBytes = FileUtil.SafeReadAllBytes(serializePath);
        if (textBytes != null && textBytes.Length > 0)
        {
            string rawStr = System.Text.Encoding.Default.GetString(textBytes);
            Data = StringUtil.DeserializeFromStringToMTJson(rawStr);
        }
        // Covers a missing or empty file and a parse that returns null, so Data is never left null
        // here.
        if (Data == null)
        {
            Data = MTJSONObject.CreateList();
        }
    }

    /// <summary>
    /// Empties the cache in memory only; the file on disk is unchanged until the next Serialize.
    /// </summary>
    public void Reset()
    {
        Data = MTJSONObject.CreateList();
    }
}
