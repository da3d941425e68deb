/*
 * Loads the common promotion table once into a lazily created singleton. It keeps one item per row
 * whose SaleName names a defined ActivityType. Callers run Init first, then look up an activity's
 * item, priority or entry priority by a linear search. Lookups return the first matching item. On
 * a miss they log an error and return a fallback value.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using System;
using QuabeRex;

[Serializable]
public class PromotionCommonConfItem
{
	public ActivityType	activityType;
	public int 			priority;
	public int			entryPriority;
	public bool			openByPriority;	// 是否受优先级控制

	public PromotionCommonConfItem(MTJSONObject jsonData)
	{
		// Enum.Parse throws on an empty or undefined name. Init only passes rows that have already
		// passed Enum.IsDefined with the same string.
		activityType 	= (ActivityType)Enum.Parse(typeof(ActivityType), jsonData.GetString("SaleName", string.Empty));
		priority 		= jsonData.GetInt("NO", 0);
		// Only a Control value of exactly 1 turns priority control on. A missing value or any
		// other number leaves it off.
		openByPriority 	= jsonData.GetInt("Control", 0) == 1;
		entryPriority	= jsonData.GetInt("Icon_order", 0);
	}
}

// 促销活动通用配置
public class PromotionCommonConf
{
	private static PromotionCommonConf _instance;
    public List<PromotionCommonConfItem> confItems = new List<PromotionCommonConfItem>();

	public PromotionCommonConf() {}

	public static PromotionCommonConf Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionCommonConf();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Init adds to confItems without clearing it, so a second call appends duplicate items.
    /// Lookups still return the first item for each type.
    /// </summary>
    public void Init()
    {
    	string confName = PromotionConfigEnumsFileEnum.PromotionCommon.ToString();
    	Dictionary<string, MTJSONObject> configs = Singleton<GameConfig>.Instance.GetConfig(confName).dict;
    	if (configs == null)
    	{
    		MTDebug.LogError(string.Format("[PromotionCommon] {0}表格为空", confName));
    		return;
    	}

    	// A count other than one is only logged. Init goes on and reads whichever top-level object
    	// the enumerator yields first.
    	if (configs.Count != 1)
    	{
    		MTDebug.LogError(string.Format("[PromotionCommon] Init: Config {0} should has only one object", confName));
    	}

    	Dictionary<string, MTJSONObject>.Enumerator enumer = configs.GetEnumerator();
    	enumer.MoveNext();
    	Dictionary<string, MTJSONObject> dicData = enumer.Current.Value.dict;

        if (dicData.Count <= 0)
        {
        	MTDebug.LogError(string.Format("[PromotionCommon] {0}表格为空", confName));
        	return;
        }

        // The same enumerator variable is reused for the inner dictionary, since both share the
        // same dictionary type.
        enumer = dicData.GetEnumerator();
        while (enumer.MoveNext())
        {
            MTJSONObject data = enumer.Current.Value;
            string activityName = data.GetString("SaleName", string.Empty);
            // 兼容处理，有的话 parse，没有的话就跳过
            // 如果强行 parse 没有定义的活动，会报错
            if (!Enum.IsDefined(typeof(ActivityType), activityName))
            {
                continue;
            }
            
            PromotionCommonConfItem confItem = new PromotionCommonConfItem(data);
            confItems.Add(confItem);
        }
    }

    public PromotionCommonConfItem GetPromotionConfItem(ActivityType activityType)
    {
    	for (int i = 0; i < confItems.Count; ++i)
        {
            PromotionCommonConfItem confItem = confItems[i];
            if (confItem.activityType == activityType)
            {
                return confItem;
            }
        }
        MTDebug.LogError("[PromotionCommon] 本地促销通用配置表中没有此类型的促销配置，activityType=" + activityType);
        // Callers must null-check, because a missing type returns null after the error is logged.
        return null;
    }

    public int GetPromotionPriority(ActivityType activityType)
    {
    	for (int i = 0; i < confItems.Count; ++i)
        {
            PromotionCommonConfItem confItem = confItems[i];
            if (confItem.activityType == activityType)
            {
                return confItem.priority;
            }
        }
        MTDebug.LogError("[PromotionCommon] 本地促销通用配置表中没有此类型的促销配置，activityType=" + activityType);
        // The fallback int.MaxValue is larger than any configured priority.
        return int.MaxValue;
    }

    public int GetPromotionEntryPriority(ActivityType activityType)
    {
        for (int i = 0; i < confItems.Count; ++i)
        {
            PromotionCommonConfItem confItem = confItems[i];
            if (confItem.activityType == activityType)
            {
                return confItem.entryPriority;
            }
        }
        MTDebug.LogError("[PromotionCommon] 本地促销通用配置表中没有此类型的促销配置，activityType=" + activityType);
        // The entry priority comes from the Icon_order column and uses the same int.MaxValue
        // fallback as GetPromotionPriority.
        return int.MaxValue;
    }
}
