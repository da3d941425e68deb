/*
 * Holds one activity's settings and converts them to and from a JSON dictionary object.
 * DeserializeFromJson reads each key into the properties and keeps the given object in _data.
 * SerializeToJson then adds the properties back into that same object, or into a new dictionary if
 * none was kept, so reading and writing share one JSON instance. List settings are stored as
 * comma-joined strings and split back into arrays on read. Only Type has a public setter; the
 * other properties are set here or in subclasses.
 */
using System;
using QuabeRex.Utils;

/// <summary>
/// 活动基础数据
/// </summary>
public class ActivityConfig
{
    /// <summary>
    /// The JSON object last read or created. SerializeToJson adds into it instead of building a new
    /// one, so every caller that gets its result holds this same instance.
    /// </summary>
    private MTJSONObject _data = null;
    
    /// <summary>
    /// 活动类型
    /// </summary>
    public string Type
    {
        get;
        set;
    }

    /// <summary>
    /// 活动ID
    /// </summary>
    public int Id
    {
        get;
        protected set;
    }

    /// <summary>
    /// 活动开始时间
    /// </summary>
    public long OpenTime
    {
        get;
        protected set;
    }

    /// <summary>
    /// 活动结束时间
    /// </summary>
    public long CloseTime
    {
        get;
        protected set; 
    }

    /// <summary>
    /// 活动持续时间
    /// </summary>
    public int Duration
    {
        get;
        protected set;
    }

    /// <summary>
    /// 开启活动所需等级（达到该等级，开启活动）
    /// </summary>
    public int Level
    {
        get;
        protected set;
    }

    /// <summary>
    /// 家具
    /// </summary>
    public MTJSONObject Furnitures
    {
        get;
        protected set;
    }

    /// <summary>
    /// 任务
    /// </summary>
    public string[] Tasks
    {
        get;
        protected set;
    }

    /// <summary>
    /// 解锁角色
    /// </summary>
    public string[] UnlockCharacters
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 解锁的FunFact
    /// </summary>
    public string[] UnlockFunFacts
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 解锁的房间ID
    /// </summary>
    public string[] UnlockHouseIds
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 活动促销的IAP商品ID
    /// </summary>
    public string PromotionSaleIAPKey
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 活动促销的标题本地key（多语言版）
    /// </summary>
    public string PromotionSaleTitleKey
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 可领取奖励的等级组
    /// </summary>
    public int LevelGroup
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 配置的奖励数量
    /// </summary>
    public int AwardCount
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 开启预览活动的时间
    /// </summary>
    public long PreOpenTime
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 在达到某个等级之后开启预览活动
    /// </summary>
    public int PreStartLevel
    {
        get; 
        protected set;
    }

    /// <summary>
    /// 在完成某些任务之后开启预览活动
    /// </summary>
    public string[] PreStartTasks
    {
        get; 
        protected set;
    }

    /// <summary>
    /// Read from and written to the "inTestCountry" key.
    /// </summary>
    public bool IsGrayScaleTest
    {
        get;
        protected set;
    }
    
    /// <summary>
    /// True when any preview trigger is set: a positive PreOpenTime, a positive PreStartLevel, or a
    /// non-empty PreStartTasks. For example, time 0, level 0 and tasks {"t1"} give true.
    /// </summary>
    public bool IsNeedPreOpen
    {
        get { return PreOpenTime > 0 || PreStartLevel > 0 || (PreStartTasks != null && PreStartTasks.Length > 0); }
    }
    
    public virtual MTJSONObject SerializeToJson()
    {
        if (_data == null)
        {
            _data = MTJSONObject.CreateDict();
        }

        MTJSONObject origin = _data;
        
        origin.Add("activityID", Id);
        origin.Add("type", Type);
        origin.Add("previewLevel", PreStartLevel);
        origin.Add("level", Level);
        origin.Add("previewStartAt", PreOpenTime);
        origin.Add("startAt", OpenTime);
        origin.Add("endAt", CloseTime);
        origin.Add("duration", Duration);
        origin.Add("furniture", Furnitures);
        // A null array is joined as an empty one, so these four keys are always written. {"a","b"}
        // becomes "a,b" and null becomes an empty string.
        origin.Add("previewTask", string.Join(",", PreStartTasks ?? new string[0]));
        origin.Add("task", string.Join(",", Tasks ?? new string[0]));
        origin.Add("unlockCharacters", string.Join(",", UnlockCharacters ?? new string[0]));
        origin.Add("unlockFunFacts", string.Join(",", UnlockFunFacts ?? new string[0]));
        origin.Add("inTestCountry", IsGrayScaleTest);
        
        // Unlike the list keys above, unlockHouseIds and the two discount keys are only written
        // when they have content.
        if(UnlockHouseIds != null && UnlockHouseIds.Length > 0)
        {
            origin.Add("unlockHouseIds", string.Join( ",", UnlockHouseIds));
        }

        if (!string.IsNullOrEmpty(PromotionSaleIAPKey))
        {
            origin.Add("discountIAP", PromotionSaleIAPKey);
        }
        
        if (!string.IsNullOrEmpty(PromotionSaleTitleKey))
        {
            origin.Add("discountTitle", PromotionSaleTitleKey);
        }
        
        origin.Add("levelGroup", LevelGroup);
        origin.Add("awardCount", AwardCount);

        return origin;
    }

    public virtual void DeserializeFromJson(MTJSONObject data)
    {
        if (data == null)
        {
            return;
        }
        // Keeping the caller's object means a later SerializeToJson adds into that same object.
        _data = data;
        
        Id = data.GetInt("activityID");
        Type = data.GetString("type");
        PreOpenTime = data.GetLong("previewStartAt");
        OpenTime = data.GetLong("startAt");
        CloseTime = data.GetLong("endAt");
        Duration = data.GetInt("duration");
        PreStartLevel = data.GetInt("previewLevel");
        Level = data.GetInt("level");
        Furnitures = data.Get("furniture");

        string preStartTasks = data.GetString("previewTask");
        // An empty or null string gives an empty array rather than a single empty entry, which
        // "".Split(',') would produce as {""}.
        if (string.IsNullOrEmpty(preStartTasks))
        {
            PreStartTasks = new string[0];
        }
        else
        {
            // Split keeps empty pieces, so "a,,b" gives three entries, one of them empty.
            PreStartTasks = preStartTasks.Split(',');
        }
        
        string tasks = data.GetString("task");
        if (string.IsNullOrEmpty(tasks))
        {
            Tasks = new string[0];
        }
        else
        {
            Tasks = tasks.Split(',');
        }

        string unlockCharacters = data.GetString("unlockCharacters");
        UnlockCharacters = string.IsNullOrEmpty(unlockCharacters) ? new string[0] : unlockCharacters.Split(',');

        string unlockFunFacts = data.GetString("unlockFunFacts");
        UnlockFunFacts = string.IsNullOrEmpty(unlockFunFacts) ? new string[0] : unlockFunFacts.Split(',');

        IsGrayScaleTest = data.GetBool("inTestCountry");

        string unlockHouseIds = data.GetString("unlockHouseIds");
        // House ids drop empty pieces, so "1,,2," gives {"1","2"}. When the string is null the
        // split is skipped, and the check below turns a null property into an empty array.
        if (unlockHouseIds != null)
        {
            UnlockHouseIds = unlockHouseIds.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
        }

        if (UnlockHouseIds == null)
        {
            UnlockHouseIds = new string[0];
        }

        // These may come back empty; the combination-sale validators reject a config when either
        // one is empty.
        PromotionSaleIAPKey = data.GetString("discountIAP");
        PromotionSaleTitleKey = data.GetString("discountTitle");
        LevelGroup = data.GetInt("levelGroup");
        AwardCount = data.GetInt("awardCount");
    }
}
