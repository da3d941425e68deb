/*
 * Loads two activity sheets from GameConfig into public lists and answers lookups by ActivityType.
 * Init clears and refills mapItems from the ActivityMapItem sheet and actOpenItems from the
 * ActivityOpenConf sheet. The lookup methods scan those lists in order and return the first match,
 * or log an error and return null when none matches. The shared instance starts with empty lists,
 * so every lookup logs and returns null until Init has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using QuabeRex;
using QuabeRex.Utils;

public class ActivityCommonConfig
{
	/// <summary>
	/// Rows of the ActivityMapItem sheet, kept in enumeration order; a row matches when its
	/// activityEnums string equals an ActivityType member name.
	/// </summary>
	public List<ActivityMapItem> mapItems = new List<ActivityMapItem>();

	/// <summary>
	/// Rows of the ActivityOpenConf sheet; a failed row check stops loading partway, so this can
	/// hold fewer rows than the sheet.
	/// </summary>
	public List<ActivityOpenItem> actOpenItems = new List<ActivityOpenItem>();

	#region static config instance

	private static ActivityCommonConfig _instance = null;
	/// <summary>
	/// Created lazily without locking, and Init is not called here.
	/// </summary>
	public static ActivityCommonConfig Instance
	{
		get
		{
			if (_instance == null)
			{
                _instance = new ActivityCommonConfig();
            }
			return _instance;
		}
	}

    #endregion static config instance

    /// <summary>
    /// Each loader clears its own list first, so calling Init again replaces the data instead of
    /// appending to it.
    /// </summary>
    public void Init()
    {
        InitActivityMapItemSheet();
        InitActivityOpenItemsSheet();
    }

    /// <summary>
    /// Takes mapItemPath as a format string and puts mapItemName into it: a path of "Scene/{0}"
    /// with name "Boat" gives "Scene/Boat". The string comparison is exact and case-sensitive.
    /// </summary>
    public string GetActivityMapItemPath(ActivityType activityTypeValue)
    {
        string result = null;
        foreach (ActivityMapItem item in mapItems)
        {
            string activityEnumsStr = item.activityEnums;
            if (activityEnumsStr.Equals(activityTypeValue.ToString()))
            {
                result = item.mapItemPath;
                // Only one format argument is passed, so a placeholder above {0} in mapItemPath
                // makes string.Format throw.
                return string.Format(result, item.mapItemName);
            }
        }
        MTDebug.LogError("当前活动类型: " + activityTypeValue.ToString() + " 在活动通用表格中，并没有配置场景对象路径等信息，请检查配置");
        return result;
    }

    /// <summary>
    /// Same match as GetActivityMapItemPath, but returns mapItemName unformatted.
    /// </summary>
    public string GetActivityMapItemName(ActivityType activityTypeValue)
    {
        string result = null;

        foreach (ActivityMapItem item in mapItems)
        {
            string activityEnumsStr = item.activityEnums;
            if (activityEnumsStr.Equals(activityTypeValue.ToString()))
            {
                result = item.mapItemName;
                return result;
            }
        }
        MTDebug.LogError("当前活动类型: " + activityTypeValue.ToString() + " 在活动通用表格中，并没有配置场景对象名字等信息，请检查配置");
        return result;
    }

    /// <summary>
    /// Compares enum values directly, so the sheet's spelling no longer matters here; callers must
    /// handle the null result.
    /// </summary>
    public ActivityOpenItem GetOpenItemByActType(ActivityType typeValue)
    {
        foreach (ActivityOpenItem item in actOpenItems)
        {
            if (typeValue == item.activityType)
            {
                return item;
            }
        }
        MTDebug.LogError("当前的活动类型在ActivityCommon.ActivityOpen表格中的丢失，需要补全配置 : " + typeValue);
        return null;
    }

	/// <summary>
	/// The sheet's config holds one top-level entry whose dict maps row keys to row objects. Only
	/// the first entry is read, and a count other than one is logged but not rejected. Each row
	/// needs name, mapItemPath and mapItemName, since the dictionary indexer throws on a missing
	/// key.
	/// </summary>
	private void InitActivityMapItemSheet()
	{
        string sheetName = ActivityCommonConfigEnumsFileEnum.ActivityMapItem.ToString();

        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
        // Cleared before the null check, so a missing sheet leaves the list empty instead of
        // keeping old rows.
        mapItems.Clear();

        if (configs != null)
        {
            if (configs.Count != 1)
            {
                MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
            }
            var mItor = configs.GetEnumerator();
            mItor.MoveNext();
            Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

            if (items.Count > 0)
            {
                mItor = items.GetEnumerator();
                while (mItor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;

                    string name = item["name"].s;
                    string mapItemPath = item["mapItemPath"].s;
                    string mapItemName = item["mapItemName"].s;

                    ActivityMapItem ami = new ActivityMapItem(name, mapItemPath, mapItemName);
                    mapItems.Add(ami);
                }
            }
            else
            {
                MTDebug.LogError(sheetName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(sheetName + "::Init: Config is null");
        }
	}

    /// <summary>
    /// The first row that fails a check logs and returns at once, keeping only the rows added
    /// before it. The count and duplicate-priority checks run only after every row has loaded, so
    /// they log with the list already filled.
    /// </summary>
    private void InitActivityOpenItemsSheet()
    {
        string sheetName = ActivityCommonConfigEnumsFileEnum.ActivityOpenConf.ToString();

        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
        actOpenItems.Clear();

        if (configs != null)
        {
            if (configs.Count != 1)
            {
                MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
            }
            var mItor = configs.GetEnumerator();
            mItor.MoveNext();
            Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

            if (items.Count > 0)
            {
                mItor = items.GetEnumerator();
                while (mItor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;
                    //check act type
                    string nameValue = item["name"].s;
                    // Enum.IsDefined with a string matches member names exactly, so a different
                    // case or a numeric string fails.
                    if (!Enum.IsDefined(typeof(ActivityType), nameValue))
                    {
                        MTDebug.LogError("ActivityCommonConfig中对Name的配置 ======{" + nameValue + "}类型是错误的======");
                        return;
                    }
                    ActivityType typeValue = (ActivityType)Enum.Parse(typeof(ActivityType), nameValue);
                    //check priority
                    int prioValue = item["priority"].i;
                    // Only -2 or lower stops loading; -1 and above pass.
                    if (prioValue < -1)
                    {
                        MTDebug.LogError("ActivityCommonConfig中对优先级的配置错误,最小值为0");
                        return;
                    }
                    //check conflict groups
                    List<ActivityType> confliteGroupValue = new List<ActivityType>();
                    List<MTJSONObject> listConflict = item["conflictGroups"].list;
                    foreach (MTJSONObject conflictItem in listConflict)
                    {
                        if (!Enum.IsDefined(typeof(ActivityType), conflictItem.s))
                        {
                            MTDebug.LogError("ActivityCommonConfig中对冲突列表的配置 ======{" + conflictItem.s + "}类型是错误的======");
                            return;
                        }
                        ActivityType conflictTypeValue = (ActivityType)Enum.Parse(typeof(ActivityType), conflictItem.s);
                        confliteGroupValue.Add(conflictTypeValue);
                    }


                    ActivityOpenItem aoi = new ActivityOpenItem(typeValue, prioValue, confliteGroupValue);
                    actOpenItems.Add(aoi);
                }
                //check count
                int totalConfigItemCount = 0;
                // The loop runs for i from 1 to 39, so totalConfigItemCount always ends at 39 and
                // the sheet must yield exactly 39 rows.
                for(int i = 1; i < 40; i++)
                {
                    totalConfigItemCount ++;
                }
                if(actOpenItems.Count != totalConfigItemCount)
                {
                    MTDebug.LogError("ActivityCommonConfig中对活动开启表格的配置总数:" + actOpenItems.Count + "和目前逻辑中ActivityType的总数: " + totalConfigItemCount + "不同");
                    return;
                }
                //check priority duplicate
                HashSet<int> hashPrios = new HashSet<int>();
                // The set keeps one copy of each priority: priorities 3, 5, 5 give a set of 2
                // against 3 rows, and the check fails.
                foreach (ActivityOpenItem item in actOpenItems)
                {
                    hashPrios.Add(item.activityPriority);
                }
                if (hashPrios.Count != actOpenItems.Count)
                {
                    MTDebug.LogError("ActivityCommonConfig中对活动开启表格的配置里，有重复的权限字段");
                    return;
                }
            }
            else
            {
                MTDebug.LogError(sheetName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(sheetName + "::Init: Config is null");
        }

    }
}
