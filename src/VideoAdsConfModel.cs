/*
 * Holds the rewarded-video-ad settings and the per-user reward-pool state. It loads them either
 * from a server override or from the locally saved copy, and writes them back in the same nested
 * JSON shape. DeserializeFromJson fills flat fields for the task, building speed-up, level-win and
 * energy placements, then passes the level-fail and level-start-box sections to paired pay and
 * free pool objects, each of which builds a list of RewardItem entries. usePayPool decides which
 * pool of each pair is live; it follows the user's purchase record through an event and clears
 * every watched count when it flips. GetAward draws from the live pool and AwardGavedToUser grants
 * the item and uses up one unit; SetUserModel must run before DeserializeFromJson or a purchase
 * event, since both use _userModel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class VideoAdsConfModel
{
    /// <summary>
    /// GetAward, AwardGavedToUser and LogPool handle only AddFiveTurnminate and StartBox; None, or
    /// any other value, goes to their error-logging branch.
    /// </summary>
    public enum ShowVideoAdsPosition
    {
        None = 0,
        AddFiveTurnminate, 	//翻牌转动停止时的+5
        StartBox		    //关卡开始宝箱
    }


    public   const string MAIN_KEY = "VideoAdsConfModel";
    /// <summary>
    /// Both the serializer and the deserializer use these keys, so a saved copy has the same layout
    /// as the server config and can be read back through the same parsing path.
    /// </summary>
    public const string JSON_KEY_UNLOCK_TIME = "unlockTime";
    public const string JSON_KEY_DAILY_REFRESH_TIME = "dailyRefreshTime";
    public const string JSON_KEY_DAILY_MAX_NUM = "dailyMaxNum";
    public const string JSON_KEY_UNLOCK_LEVEL = "unlockLevel";
    public const string JSON_KEY_COINS_REWARD = "coinsReward";
    public const string JSON_KEY_NEAD_RECORD_PAY = "neadRecordPay";
    public const string JSON_KEY_SPEED_UP_TIME = "speedUpTime";
    public const string JSON_KEY_MULTIPLES = "multiples";
    public const string JSON_KEY_ENERGY_NUM = "energyNum";
    public const string JSON_KEY_WATCH_TIMES = "watchTimes";
    public const string JSON_KEY_FAIL_TIMES = "failTimes";
    public const string JSON_KEY_REWARD = "reward";
    /// <summary>
    /// Key under which the raw text of a pool's reward config is saved, so that after a restart
    /// ParseReward can still tell whether the server's reward list has changed.
    /// </summary>
    public const string JSON_KEY_REWARD_STR = "rewardConfigStr";
    public const string JSON_KEY_WATCH_TIMES_ONE_LEVEL = "levelMaxNum";
    public const string JSON_KEY_TASK = "task";
    public const string JSON_KEY_BUILDING_SPEED_UP = "buildingSpeedUp";
    public const string JSON_KEY_LEVEL_WIN_COINS = "levelWinCoins";
    public const string JSON_KEY_ENERGY_RECOVER = "energyRecover";
    public const string JSON_KEY_LEVELFAIL = "levelFailV2";
    public const string JSON_KEY_LEVEL_START_BOX = "levelAheadV1";
    public const string JSON_KEY_PAY = "pay";
    public const string JSON_KEY_FREE = "free";

    /// <summary>
    /// Assigned only through SetUserModel; OnUserPurchaseRecordChanged and the end of
    /// DeserializeFromJson use it without a null check.
    /// </summary>
    private UserModel _userModel;

    /// <summary>
    /// Read from "isOpen", then forced to false whenever a full parse flags any field as bad.
    /// </summary>
    private bool _isOpen;
    /// <summary>
    /// Set to true at the start of each full parse and cleared by any failed int or float field or
    /// any bad reward pool, including failures reported by RewardItem and ConfigHasAwardPool
    /// through their conf reference.
    /// </summary>
    public bool _configIsCorrect;
    /// <summary>
    /// Stays -1 until a parse supplies the unlock time.
    /// </summary>
    public int unlockDaysSeconds = -1;
    public int coldDownTimeSecs;
    public int totalShowCountMax;

    public int taskUnlockLevel;
    public int taskShowCountMax;
    public int taskCoinsReward;
    public bool taskNeadRecordPay;

    public int buildingSpeedUpUnlockLevel;
    public int buildingSpeedUpCountMax;
    public int buildingSpeedUpSecs;
    public float buildingSpeedUpHours = 1;
    public bool buildingSpeedUpTaskNeadRecordPay;

    public int LevelWinUnlockLevel;
    public int levelWinShowCountMax;
    public float levelWinCoinsTimes;
    public bool levelWinTaskNeadRecordPay;

    public int energyUnlockLevel;
    public int energyShowCountMax;
    public int energyRewardEnergyNum;
    public bool energyNeadRecordPay;

    /// <summary>
    /// Both pools of each pair are parsed and saved, but the properties below expose only the one
    /// that _usePayPool selects.
    /// </summary>
    AddFiveConfig _addFiveConfPay;
    AddFiveConfig _addFiveConfFree;

    //关卡开始宝箱
    StartBoxConfig _startBoxConfPay;
    StartBoxConfig _startBoxConfFree;
    /// <summary>
    /// Gate for GetStartBoxActiveAward; ClearStartBoxCachedReward clears it together with the
    /// cached start-box item.
    /// </summary>
    public bool enterLevelAfterWatchAds;

    /// <summary>
    /// One entry in a reward pool: count is its quota per pool cycle and watchedCount is how much
    /// of that quota has been used, which together give its weight in the random draw.
    /// </summary>
    public class RewardItem
    {
        VideoAdsConfModel _conf;

        public SystemAwardItem item;
        public int index;
        public int count;
        public bool isFirst;
        public int watchedCount;

        /// <summary>
        /// Only a Local load restores watchedCount from the save; any other load type starts the
        /// item at zero. index is the item's position in the parsed list.
        /// </summary>
        public RewardItem(MTJSONObject res, VideoAdsConfModel conf, UserDataDeserializeType type, int index)
        {
            _conf = conf;
            this.index = index;
            // A missing reward leaves item null and marks the whole config as incorrect, which
            // later closes the feature.
            MTJSONObject mtObj = res.Get(JSON_KEY_REWARD);
            if (mtObj != null)
            {
                item = new SystemAwardItem(mtObj);
            }
            else
            {
                conf._configIsCorrect = false;
                MTDebug.LogError("GetIncentiveAdsConfigResult: item为空");
            }
            // An absent isFirst reads as false, while a missing num flags the config as incorrect
            // and leaves count at 0, giving the item no weight.
            conf.TrySetJsonValue(res, "isFirst", ref isFirst);
            conf.TrySetJsonValue(res, "num", ref count);
            if (type == UserDataDeserializeType.Local)
            {
                conf.TrySetJsonValue(res, "watchedCount", ref watchedCount);
            }
            else
            {
                ResetWatched();
            }
        }

        /// <summary>
        /// Clamped at zero so an over-consumed item never lowers the pool total; for example, count
        /// 3 with watchedCount 5 gives 0, not -2.
        /// </summary>
        public int numRemain
        {
            get
            {
                return Mathf.Max(0,count - watchedCount);
            }
        }

        public void AddOneWatched()
        {
            ++watchedCount;
        }

        public void ResetWatched()
        {
            watchedCount = 0;
        }

        /// <summary>
        /// Writes the same keys the constructor reads, plus watchedCount, so a Local reload resumes
        /// pool progress.
        /// </summary>
        public MTJSONObject SerializeToJson()
        {
            MTJSONObject mtObj = MTJSONObject.CreateDict();
            if (item != null)
            {
                mtObj.Add(JSON_KEY_REWARD, item.SerializeToJson());
            }
            mtObj.Add("isFirst", isFirst);
            mtObj.Add("watchedCount", watchedCount);
            mtObj.Add("num", count);
            return mtObj;
        }

        public override string ToString()
        {
            return string.Format("[{0}: count={1},watchedCount={2}，reward={3}]", index, count, watchedCount, item.ToString());
        }
    }

    /// <summary>
    /// Base for a placement that owns a reward list; it also keeps the raw reward config text so an
    /// unchanged server list does not wipe watched counts.
    /// </summary>
    public class ConfigHasAwardPool
    {
        protected VideoAdsConfModel _conf;
        protected string _rewardConfigStr;
        public List<RewardItem> rewards = new List<RewardItem>();

        public ConfigHasAwardPool(VideoAdsConfModel conf)
        {
            _conf = conf;
        }

        /// <summary>
        /// Serializes the items in list order, so each index matches its position again on reload.
        /// </summary>
        protected MTJSONObject RewardToJason()
        {
            MTJSONObject jsonObj = MTJSONObject.CreateList();
            for (int i = 0; i < rewards.Count; ++i)
            {
                jsonObj.Add(rewards[i].SerializeToJson());
            }
            return jsonObj;
        }

        /// <summary>
        /// On a server override whose reward text matches the stored text, the existing list and
        /// its watched counts are kept. Otherwise the new text is recorded and the list is rebuilt.
        /// On a Local load the text comes from the saved rewardConfigStr, so a later server
        /// comparison can match it.
        /// </summary>
        protected virtual void ParseReward(MTJSONObject res, UserDataDeserializeType type)
        {
            MTJSONObject rewardObj = res.Get(JSON_KEY_REWARD);
            if (rewardObj != null)
            {
                if (type == UserDataDeserializeType.ServerOverride )
                {
                    // An empty stored text never counts as a match, so the first server load
                    // always rebuilds the list.
                    if (!string.IsNullOrEmpty(_rewardConfigStr) && _rewardConfigStr == rewardObj.ToString())
                    {
                        //配置没变化，就不重新生成了
                        return;
                    }
                    _rewardConfigStr = rewardObj.ToString();
                }
                else
                {
                    _rewardConfigStr = res.GetString(JSON_KEY_REWARD_STR, string.Empty);                    
                }

                // A reward value that is not a list flags the config and leaves the previous list
                // in place.
                if (!rewardObj.isList)
                {
                    _conf._configIsCorrect = false;
                    MTDebug.LogError("GetIncentiveAdsConfigResult: reward Not list");
                }
                else
                {
                    List<MTJSONObject> arr = rewardObj.list;
                    // A fresh list replaces the old one, so watched counts from the previous list
                    // are dropped on a rebuild.
                    rewards = new List<RewardItem>();
                    for (int i = 0; i < arr.Count; ++i)
                    {
                        rewards.Add(new RewardItem(arr[i], _conf, type, i));
                    }
                }
            }
            else
            {
                _conf._configIsCorrect = false;
                MTDebug.LogError("GetIncentiveAdsConfigResult: 无奖励配置");
            }
        }

        public void ResetWatched()
        {
            for (int i = 0; i < rewards.Count; ++i)
            {
                rewards[i].ResetWatched();
            }
        }
    }

    /// <summary>
    /// Settings and pool for the AddFiveTurnminate position. A null section sets showCountMax to 0
    /// and leaves the other fields as they were, which also drops this placement from
    /// minUnlockLevelAll.
    /// </summary>
    public class AddFiveConfig : ConfigHasAwardPool
    {
        public int showCountMax;
        public int unlockLevel;
        public bool neadRecordPay;
        /// <summary>
        /// Read from the "watchTimes" key.
        /// </summary>
        public int watchTimesOneFail;
        public int failTimes;

        public AddFiveConfig(VideoAdsConfModel conf) : base(conf) { }

        public void DeserializeFromJson(MTJSONObject res, UserDataDeserializeType type)
        {
            if (res == null)
            {
                showCountMax = 0;
                return;
            }

            _conf.TrySetJsonValue(res, JSON_KEY_UNLOCK_LEVEL, ref unlockLevel);
            _conf.TrySetJsonValue(res, JSON_KEY_DAILY_MAX_NUM, ref showCountMax);
            _conf.TrySetJsonValue(res, JSON_KEY_WATCH_TIMES, ref watchTimesOneFail);
            _conf.TrySetJsonValue(res, JSON_KEY_NEAD_RECORD_PAY, ref neadRecordPay);
            _conf.TrySetJsonValue(res, JSON_KEY_FAIL_TIMES, ref failTimes);

            ParseReward(res, type);
        }

        /// <summary>
        /// Saves rewardConfigStr next to the reward list so a Local reload restores the comparison
        /// text used by ParseReward.
        /// </summary>
        public MTJSONObject SerializeToJson()
        {
            MTJSONObject mtObj = MTJSONObject.CreateDict();
            mtObj.Set(JSON_KEY_UNLOCK_LEVEL, unlockLevel);
            mtObj.Set(JSON_KEY_DAILY_MAX_NUM, showCountMax);
            mtObj.Set(JSON_KEY_WATCH_TIMES, watchTimesOneFail);
            mtObj.Set(JSON_KEY_NEAD_RECORD_PAY, neadRecordPay);
            mtObj.Set(JSON_KEY_FAIL_TIMES, failTimes);
            mtObj.Set(JSON_KEY_REWARD_STR, _rewardConfigStr);
            mtObj.Set(JSON_KEY_REWARD, RewardToJason());
            return mtObj;
        }
    }


    /// <summary>
    /// Same layout as AddFiveConfig, but watchTimesOneLevel comes from "levelMaxNum" and
    /// showCountMax starts at -1 until parsed.
    /// </summary>
    public class StartBoxConfig : ConfigHasAwardPool
    {
        public int showCountMax = -1;
        public int unlockLevel;
        public bool neadRecordPay;
        /// <summary>
        /// Read from the shared "failTimes" key.
        /// </summary>
        public int activeFailTimes;
        public int watchTimesOneLevel;

        public StartBoxConfig(VideoAdsConfModel conf) : base(conf){ }

        public void DeserializeFromJson(MTJSONObject res, UserDataDeserializeType type)
        {
            if (res == null)
            {
                showCountMax = 0;
                return;
            }
            _conf.TrySetJsonValue(res, JSON_KEY_UNLOCK_LEVEL, ref unlockLevel);
            _conf.TrySetJsonValue(res, JSON_KEY_DAILY_MAX_NUM, ref showCountMax);
            _conf.TrySetJsonValue(res, JSON_KEY_WATCH_TIMES_ONE_LEVEL, ref watchTimesOneLevel);
            _conf.TrySetJsonValue(res, JSON_KEY_NEAD_RECORD_PAY, ref neadRecordPay);
            _conf.TrySetJsonValue(res, JSON_KEY_FAIL_TIMES, ref activeFailTimes);

            ParseReward(res, type);
        }

        public MTJSONObject SerializeToJson()
        {
            MTJSONObject mtObj = MTJSONObject.CreateDict();
            mtObj.Set(JSON_KEY_UNLOCK_LEVEL, unlockLevel);
            mtObj.Set(JSON_KEY_DAILY_MAX_NUM, showCountMax);
            mtObj.Set(JSON_KEY_WATCH_TIMES_ONE_LEVEL, watchTimesOneLevel);
            mtObj.Set(JSON_KEY_NEAD_RECORD_PAY, neadRecordPay);
            mtObj.Set(JSON_KEY_FAIL_TIMES, activeFailTimes);
            mtObj.Set(JSON_KEY_REWARD_STR, _rewardConfigStr);
            mtObj.Set(JSON_KEY_REWARD, RewardToJason());
            return mtObj;
        }
    }


    /// <summary>
    /// Caches one draw so repeated GetStartBoxAward calls return the same item until
    /// ClearStartBoxCachedReward.
    /// </summary>
    RewardItem _startBoxLastActiveItem;

    /// <summary>
    /// While a flag is false, GetAward offers that position's isFirst item, and AwardGavedToUser
    /// sets the flag instead of counting a watch.
    /// </summary>
    bool _firstFreeGavedAddFive;
    bool _firstFreeGavedStartBox;
    bool _usePayPool;

    /// <summary>
    /// Creates all four pools up front so the pool properties never return null before the first
    /// parse, and subscribes to purchase-record updates.
    /// </summary>
    public VideoAdsConfModel()
    {
        QuabeRex.EventManager.RegisterEvent<bool>(PurchaseRecord.PurchaseRecordUpdateEvent, OnUserPurchaseRecordChanged);
        _startBoxConfFree = new StartBoxConfig(this);
        _startBoxConfPay = new StartBoxConfig(this);
        _addFiveConfFree = new AddFiveConfig(this);
        _addFiveConfPay = new AddFiveConfig(this);
    }

    /// <summary>
    /// Reaches the live instance through the GameManager singleton's user model.
    /// </summary>
    public static VideoAdsConfModel Current
    {
        get
        {
            return GameManager.Instance.User.videoAdsModel.config;
        }
    }

    public bool isOpen
    {
        get
        {
            return _isOpen;
        }
    }

    /// <summary>
    /// Picks the pay or free level-fail pool from _usePayPool on every read.
    /// </summary>
    AddFiveConfig _addFiveConf
    {
        get
        {
            if (_usePayPool)
            {
                return _addFiveConfPay;
            }
            else
            {
                return _addFiveConfFree;
            }
        }
    }

    /// <summary>
    /// These properties forward to whichever level-fail pool is live, so their values change when
    /// usePayPool flips.
    /// </summary>
    public int addFiveShowCountMax
    {
        get
        {
            return _addFiveConf.showCountMax;
        }
    }

    public int addFiveUnlockLevel
    {
        get
        {
            return _addFiveConf.unlockLevel;
        }
    }

    public bool addFiveNeadRecordPay
    {
        get
        {
            return _addFiveConf.neadRecordPay;
        }
    }

    public int addFiveWatchTimesOneFail
    {
        get
        {
            return _addFiveConf.watchTimesOneFail;
        }
    }

    public int addFiveFailTimes
    {
        get
        {
            return _addFiveConf.failTimes;
        }
    }

    public List<RewardItem> addFiveRewards
    {
        get
        {
            return _addFiveConf.rewards;
        }
    }

    /// <summary>
    /// Picks the pay or free start-box pool from _usePayPool on every read.
    /// </summary>
    StartBoxConfig _startBoxConf
    {
        get
        {
            if (_usePayPool)
            {
                return _startBoxConfPay;
            }
            else
            {
                return _startBoxConfFree;
            }
        }
    }

    /// <summary>
    /// These properties forward to whichever start-box pool is live, as with the level-fail
    /// properties.
    /// </summary>
    public int startBoxShowCountMax
    {
        get
        {
            return _startBoxConf.showCountMax;
        }
    }

    public int startBoxUnlockLevel
    {
        get
        {
            return _startBoxConf.unlockLevel;
        }
    }

    public bool startBoxNeadRecordPay
    {
        get
        {
            return _startBoxConf.neadRecordPay;
        }
    }

    public int startBoxActiveFailTimes
    {
        get
        {
            return _startBoxConf.activeFailTimes;
        }
    }

    public int startBoxWatchTimesOneLevel
    {
        get
        {
            return _startBoxConf.watchTimesOneLevel;
        }
    }

    public List<RewardItem> startBoxRewards
    {
        get
        {
            return _startBoxConf.rewards;
        }
    }

    /// <summary>
    /// The next GetStartBoxAward then draws a new item, and GetStartBoxActiveAward returns null
    /// until enterLevelAfterWatchAds is set again.
    /// </summary>
    public void ClearStartBoxCachedReward()
    {
        _startBoxLastActiveItem = null;
        enterLevelAfterWatchAds = false;
    }

    /// <summary>
    /// Setting the same value does nothing; a real change zeroes the watched counts in all four
    /// pools, so both pay and free pools start fresh after a switch.
    /// </summary>
    public bool usePayPool
    {
        get
        {
            return _usePayPool;
        }
        set
        {
            if (_usePayPool == value)
            {
                return;
            }
            _usePayPool = value;
            _addFiveConfPay.ResetWatched();
            _addFiveConfFree.ResetWatched();
            _startBoxConfPay.ResetWatched();
            _startBoxConfFree.ResetWatched();           
        }
    }
    /// <summary>
    /// Lowest unlock level among the placements whose daily max is positive, or int.MaxValue if
    /// none is enabled. For example, task max 3 at level 5, energy max 0 at level 2 and add-five
    /// max 2 at level 8 give 5, because energy is skipped.
    /// </summary>
    public int minUnlockLevelAll
    {
        get
        {
            int result = int.MaxValue;
            if (taskShowCountMax > 0)
            {
                result = Mathf.Min(result, taskUnlockLevel);
            }
            if (buildingSpeedUpCountMax > 0)
            {
                result = Mathf.Min(result, buildingSpeedUpUnlockLevel);
            }
            if (levelWinShowCountMax > 0)
            {
                result = Mathf.Min(result, LevelWinUnlockLevel);
            }
            if (energyShowCountMax > 0)
            {
                result = Mathf.Min(result, energyUnlockLevel);
            }
            if (addFiveShowCountMax > 0)
            {
                result = Mathf.Min(result, addFiveUnlockLevel);
            }
            if (startBoxShowCountMax > 0)
            {
                result = Mathf.Min(result, startBoxUnlockLevel);
            }
            return result;
        }
    }

    /// <summary>
    /// The argument is ignored; usePayPool is recomputed from the user model with int.MaxValue as
    /// the level bound, so the setter's reset runs only when the result differs.
    /// </summary>
    void OnUserPurchaseRecordChanged(bool isServerOverride)
    {
        usePayPool = _userModel.UserPaidBeforeLevel(int.MaxValue);
    }

    /// <summary>
    /// int.MinValue is the sentinel for a missing or unreadable key; in that case the field keeps
    /// its old value, the config is flagged and the key is logged. A real value of int.MinValue is
    /// treated the same way.
    /// </summary>
    void TrySetJsonValue(MTJSONObject res, string key, ref int value)
    {
        int temp = res.GetInt(key, int.MinValue);
        if (temp != int.MinValue)
        {
            value = temp;
        }
        else
        {
            _configIsCorrect = false;
            MTDebug.LogError("GetIncentiveAdsConfigResult: 字段非法:" + key);
        }
    }

    /// <summary>
    /// Always overwrites the field, so an absent key gives false, and never flags the config.
    /// </summary>
    void TrySetJsonValue(MTJSONObject res, string key, ref bool value)
    {
        bool temp = res.GetBool(key, false);
        value= temp;        
    }
    
    /// <summary>
    /// Uses the same sentinel cast to float, with the same keep-old-value-and-flag behaviour when
    /// it comes back.
    /// </summary>
    void TrySetJsonValue(MTJSONObject res, string key, ref float value)
    {
        float temp = res.GetFloat(key, (float)int.MinValue);
        if (temp != int.MinValue)
        {
            value = temp;
        }
        else
        {
            _configIsCorrect = false;
            MTDebug.LogError("GetIncentiveAdsConfigResult: 字段非法:" + key);
        }
    }

    public void SetUserModel(UserModel user)
    {
        _userModel = user;
    }

    /// <summary>
    /// Writes the top-level user state plus an "adsConfig" tree with the server's keys, so
    /// DeserializeFromJson with a Local type can read it back through the same path.
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject mtObj = MTJSONObject.CreateDict();
        //这里是最基础信息的保存，不能关
        mtObj.Set("isOpen", _isOpen);
        mtObj.Set("firstFreeGaved", _firstFreeGavedAddFive);
        mtObj.Set("firstFreeGavedStartBox", _firstFreeGavedStartBox);
        mtObj.Set("usePayPool", _usePayPool);

        MTJSONObject conf = MTJSONObject.CreateDict();
        mtObj.Set("adsConfig", conf);
        conf.Set(JSON_KEY_UNLOCK_TIME, unlockDaysSeconds);
        conf.Set(JSON_KEY_DAILY_REFRESH_TIME, coldDownTimeSecs);
        conf.Set(JSON_KEY_DAILY_MAX_NUM, totalShowCountMax);

        MTJSONObject obj = MTJSONObject.CreateDict();
        conf.Set(JSON_KEY_TASK, obj);
        obj.Set(JSON_KEY_UNLOCK_LEVEL, taskUnlockLevel);
        obj.Set(JSON_KEY_DAILY_MAX_NUM, taskShowCountMax);
        obj.Set(JSON_KEY_COINS_REWARD, taskCoinsReward);
        obj.Set(JSON_KEY_NEAD_RECORD_PAY, taskNeadRecordPay);

        obj = MTJSONObject.CreateDict();
        conf.Set(JSON_KEY_BUILDING_SPEED_UP, obj);
        obj.Set(JSON_KEY_UNLOCK_LEVEL, buildingSpeedUpUnlockLevel);
        obj.Set(JSON_KEY_DAILY_MAX_NUM, buildingSpeedUpCountMax);
        obj.Set(JSON_KEY_SPEED_UP_TIME, buildingSpeedUpSecs);
        obj.Set(JSON_KEY_NEAD_RECORD_PAY, buildingSpeedUpTaskNeadRecordPay);

        obj = MTJSONObject.CreateDict();
        conf.Set(JSON_KEY_LEVEL_WIN_COINS, obj);
        obj.Set(JSON_KEY_UNLOCK_LEVEL, LevelWinUnlockLevel);
        obj.Set(JSON_KEY_DAILY_MAX_NUM, levelWinShowCountMax);
        obj.Set(JSON_KEY_MULTIPLES, levelWinCoinsTimes);
        obj.Set(JSON_KEY_NEAD_RECORD_PAY, levelWinTaskNeadRecordPay);

        obj = MTJSONObject.CreateDict();
        conf.Set(JSON_KEY_ENERGY_RECOVER, obj);
        obj.Set(JSON_KEY_UNLOCK_LEVEL, energyUnlockLevel);
        obj.Set(JSON_KEY_DAILY_MAX_NUM, energyShowCountMax);
        obj.Set(JSON_KEY_ENERGY_NUM, energyRewardEnergyNum);
        obj.Set(JSON_KEY_NEAD_RECORD_PAY, energyNeadRecordPay);

        //免费
        obj = MTJSONObject.CreateDict();
        // The level-fail section stores the pay and free pools under separate keys, as the parser
        // expects.
        conf.Set(JSON_KEY_LEVELFAIL, obj);
        obj.Set(JSON_KEY_PAY, _addFiveConfPay.SerializeToJson());
        obj.Set(JSON_KEY_FREE, _addFiveConfFree.SerializeToJson());

        //关卡宝箱
        obj = MTJSONObject.CreateDict();
        // The start-box section uses the same pay and free layout.
        conf.Set(JSON_KEY_LEVEL_START_BOX, obj);
        obj.Set(JSON_KEY_PAY, _startBoxConfPay.SerializeToJson());
        obj.Set(JSON_KEY_FREE, _startBoxConfFree.SerializeToJson());
        return mtObj;
    }

    /// <summary>
    /// Returns early on null input, on a server override that is closed, or on a server override
    /// with useLocal set. Only Local loads restore the first-free flags and usePayPool, and every
    /// full parse ends by re-initialising the unlock limits.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject res, UserDataDeserializeType type)
    {
        if (res == null)
        {
            return;
        }

        // The current value is the default, so a missing "isOpen" keeps the state as it was.
        _isOpen = res.GetBool("isOpen", _isOpen);
        // A closed server config stops before any field is touched, so the previous config values
        // remain but the feature is off.
        if (!_isOpen && type == UserDataDeserializeType.ServerOverride )
        {
            //如果基础值就是为关闭的话，那就不用接下去了
            return;
        }

        if (type == UserDataDeserializeType.ServerOverride)
        {
            //如果走服务器值，会有一段时间的敏感期，将会启用祖传本地保存的完整数据
            bool useLocal = res.GetBool("useLocal", false);
            if (useLocal)
            {
                //闹出事情了要先投放本地配置
                return;
            }
        }
        else
        {
            // These are user state that only the local save carries; a server override never
            // changes them.
            _firstFreeGavedAddFive = res.GetBool("firstFreeGaved", _firstFreeGavedAddFive);
            _firstFreeGavedStartBox = res.GetBool("firstFreeGavedStartBox", _firstFreeGavedStartBox);
            _usePayPool = res.GetBool("usePayPool", _usePayPool);
        }

        // Cleared flags from an earlier parse do not carry over; only failures in this pass close
        // the feature.
        _configIsCorrect = true;
        MTJSONObject adsConfig = res.Get("adsConfig");

        // Without an adsConfig section the feature is closed and none of the config fields are
        // changed.
        if (adsConfig == null)
        {
            _configIsCorrect = false;
            _isOpen = false;
            MTDebug.LogError("GetIncentiveAdsConfigResult adsConfig is null");
            return;
        }

        TrySetJsonValue(adsConfig, JSON_KEY_UNLOCK_TIME, ref unlockDaysSeconds);
        TrySetJsonValue(adsConfig, JSON_KEY_DAILY_REFRESH_TIME, ref coldDownTimeSecs);
        TrySetJsonValue(adsConfig, JSON_KEY_DAILY_MAX_NUM, ref totalShowCountMax);

        // For each flat section, a missing section only sets its daily max to 0; its other fields
        // keep their earlier values, and minUnlockLevelAll then skips it.
        MTJSONObject task = null;
        task = adsConfig.Get(JSON_KEY_TASK);
        if (task == null)
        {
            taskShowCountMax = 0;
        }
        else
        {
            TrySetJsonValue(task, JSON_KEY_UNLOCK_LEVEL, ref taskUnlockLevel);
            TrySetJsonValue(task, JSON_KEY_DAILY_MAX_NUM, ref taskShowCountMax);
            TrySetJsonValue(task, JSON_KEY_COINS_REWARD, ref taskCoinsReward);
            TrySetJsonValue(task, JSON_KEY_NEAD_RECORD_PAY, ref taskNeadRecordPay);
        }

        task = adsConfig.Get(JSON_KEY_BUILDING_SPEED_UP);
        if (task == null)
        {
            buildingSpeedUpCountMax = 0;
        }
        else
        {
            TrySetJsonValue(task, JSON_KEY_UNLOCK_LEVEL, ref buildingSpeedUpUnlockLevel);
            TrySetJsonValue(task, JSON_KEY_DAILY_MAX_NUM, ref buildingSpeedUpCountMax);
            TrySetJsonValue(task, JSON_KEY_SPEED_UP_TIME, ref buildingSpeedUpSecs);
            TrySetJsonValue(task, JSON_KEY_NEAD_RECORD_PAY, ref buildingSpeedUpTaskNeadRecordPay);
        }

        task = adsConfig.Get(JSON_KEY_LEVEL_WIN_COINS);
        if (task == null)
        {
            levelWinShowCountMax = 0;
        }
        else
        {
            TrySetJsonValue(task, JSON_KEY_UNLOCK_LEVEL, ref LevelWinUnlockLevel);
            TrySetJsonValue(task, JSON_KEY_DAILY_MAX_NUM, ref levelWinShowCountMax);
            TrySetJsonValue(task, JSON_KEY_MULTIPLES, ref levelWinCoinsTimes);
            TrySetJsonValue(task, JSON_KEY_NEAD_RECORD_PAY, ref levelWinTaskNeadRecordPay);
        }

        task = adsConfig.Get(JSON_KEY_ENERGY_RECOVER);
        if (task == null)
        {
            energyShowCountMax = 0;
        }
        else
        {
            TrySetJsonValue(task, JSON_KEY_UNLOCK_LEVEL, ref energyUnlockLevel);
            TrySetJsonValue(task, JSON_KEY_DAILY_MAX_NUM, ref energyShowCountMax);
            TrySetJsonValue(task, JSON_KEY_ENERGY_NUM, ref energyRewardEnergyNum);
            TrySetJsonValue(task, JSON_KEY_NEAD_RECORD_PAY, ref energyNeadRecordPay);
        }

        task = adsConfig.Get(JSON_KEY_LEVELFAIL);
        if (task == null)
        {
            // With no level-fail section, both pools take the null branch and end with
            // showCountMax 0.
            _addFiveConfPay.DeserializeFromJson(null, type);
            _addFiveConfFree.DeserializeFromJson(null, type);
        }
        else
        {
            // When task.Get gives null for the pay or free key, only that pool is switched off.
            _addFiveConfPay.DeserializeFromJson(task.Get(JSON_KEY_PAY), type);
            _addFiveConfFree.DeserializeFromJson(task.Get(JSON_KEY_FREE), type);
        }

        task = adsConfig.Get(JSON_KEY_LEVEL_START_BOX);
        if (task == null)
        {
            _startBoxConfFree.DeserializeFromJson(null, type);
            _startBoxConfPay.DeserializeFromJson(null, type);
        }
        else
        {
            _startBoxConfPay.DeserializeFromJson(task.Get(JSON_KEY_PAY), type);
            _startBoxConfFree.DeserializeFromJson(task.Get(JSON_KEY_FREE), type);
        }

        // Any field flagged during this pass closes the feature even if "isOpen" was true.
        if (!_configIsCorrect)
        {
            _isOpen = false;
        }

        // Only a correct server load re-derives the pay/free choice from purchases; Local loads
        // keep the saved usePayPool.
        if (_configIsCorrect && type == UserDataDeserializeType.ServerOverride)
        {
            OnUserPurchaseRecordChanged(true);
        }

        // Runs on every path that gets past the early returns, so _userModel must already be set.
        _userModel.videoAdsModel.InitUnlockLimit();
    }

    /// <summary>
    /// Only an unsupported position does anything here: it is logged as an error.
    /// </summary>
    public void LogFirstAward(ShowVideoAdsPosition position)
    {
        if (position == ShowVideoAdsPosition.AddFiveTurnminate)
        {
        }
        else if (position == ShowVideoAdsPosition.StartBox)
        {
        }
        else
        {
            MTDebug.LogError("LogFirstAward: position not support：" + position.ToString());
        }
    }

    /// <summary>
    /// Collects both pools for the position, and for an unsupported position logs an error and
    /// returns.
    /// </summary>
    public void LogPool(ShowVideoAdsPosition position)
    {
        List<RewardItem> poolFree = null;
        List<RewardItem> poolPay = null;
        if (position == ShowVideoAdsPosition.AddFiveTurnminate)
        {
            poolFree = _addFiveConfFree.rewards;
            poolPay = _addFiveConfPay.rewards;
        }
        else if (position == ShowVideoAdsPosition.StartBox)
        {
            poolFree = _startBoxConfFree.rewards;
            poolPay = _startBoxConfPay.rewards;
        }
        else
        {
            MTDebug.LogError("LogPool: position not support：" + position.ToString());
            return;
        }
    }

    /// <summary>
    /// Draws lazily and caches the result. A null draw is not cached, so the next call tries again.
    /// </summary>
    public RewardItem GetStartBoxAward()
    {
        if (_startBoxLastActiveItem == null)
        {
            _startBoxLastActiveItem = GetAward(VideoAdsConfModel.ShowVideoAdsPosition.StartBox);
        }
        return _startBoxLastActiveItem;
    }

    /// <summary>
    /// Returns null unless the player entered the level after watching the ad; otherwise it returns
    /// the same cached item as GetStartBoxAward.
    /// </summary>
    public RewardItem GetStartBoxActiveAward()
    {
        if (!enterLevelAfterWatchAds)
        {
            return null;
        }
        return GetStartBoxAward();
    }

    /// <summary>
    /// Weighted draw without replacement. For example, item A with count 2 and watched 0 and item B
    /// with count 3 and watched 1 give remaining 2 and 2, total 4, and rnd from 1 to 4. For rnd 3,
    /// A fails (2 &lt; 3), rnd becomes 1, and B wins.
    /// </summary>
    public RewardItem GetAward(ShowVideoAdsPosition position)
    {
        bool isFirstFreeGaved = false;
        List<RewardItem> pool = null;

        if (position == ShowVideoAdsPosition.AddFiveTurnminate)
        {
            isFirstFreeGaved = _firstFreeGavedAddFive;
            pool = addFiveRewards;
        }
        else if (position == ShowVideoAdsPosition.StartBox)
        {
            isFirstFreeGaved = _firstFreeGavedStartBox;
            pool = startBoxRewards;
        }
        else
        {
            MTDebug.LogError("GetAward: position not support：" + position.ToString());
            return null;
        }

        // An unsupported position or an empty pool gives null, and callers must handle that.
        if (pool == null || pool.Count == 0)
        {
            return null;
        }
        // Before the first award at this position, the first item marked isFirst is returned
        // whatever its remaining count; if none is marked, the normal draw runs.
        if (!isFirstFreeGaved)
        {
            foreach (RewardItem it in pool)
            {
                if (it.isFirst)
                {
                    return it;
                }
            }
        }

        int total = 0;
        foreach (RewardItem it in pool)
        {
            total += it.numRemain;
        }

        // A used-up pool is refilled before drawing. If every count is 0 the total stays 0,
        // Range(1, 1) yields 1, no item matches, and the method logs an error and returns null.
        if (total <= 0)
        {
            foreach (RewardItem it in pool)
            {
                it.ResetWatched();  //奖池用完了重置
                total += it.numRemain;
            }
        }

        // The integer overload of Range excludes its upper bound, so rnd lies in 1..total, and
        // each item's share equals its remaining count.
        int rnd = UnityEngine.Random.Range(1, total + 1);
        foreach (RewardItem it in pool)
        {
            if (it.numRemain >= rnd)
            {
                return it;
            }
            rnd -= it.numRemain;
        }

        MTDebug.LogError("GetIncentiveAdsConfigResult: 奖池随机失败");
        return null;
    }

    /// <summary>
    /// Grants the item and then uses up one unit of it in the live pool of the given position; a
    /// null item only logs an error.
    /// </summary>
    public void AwardGavedToUser(RewardItem item, ShowVideoAdsPosition position)
    {
        if (item != null)
        {
            List<RewardItem> pool = null;
            if (position == ShowVideoAdsPosition.AddFiveTurnminate)
            {
                pool = addFiveRewards;
            }
            else if (position == ShowVideoAdsPosition.StartBox)
            {
                pool = startBoxRewards;
            }
            else
            {
                MTDebug.LogError("AwardGavedToUser: position not support：" + position.ToString());
                return;
            }

            // When energy is already full, an energy reward becomes a local mail instead of a
            // direct grant.
            if (item.item.type == SysteItemType.Energy && GameManager.Instance.User.EnergyStatus.IsFull)
            {
                MailManager.current.AddLocalMail("mail_turnplate_get_life", MailData.EMailType.GetTurnplateLife);
            }
            else
            {
                GameManager.Instance.User.GetAward(item.item, TrackGotSource.VideoAds);
            }

            // The first award at each position only sets the flag and returns, so the free first
            // item does not use up a unit of the pool.
            if (position == ShowVideoAdsPosition.AddFiveTurnminate)
            {
                if (!_firstFreeGavedAddFive)
                {
                    _firstFreeGavedAddFive = true;
                    return;
                }
            }
            else if (position == ShowVideoAdsPosition.StartBox)
            {
                if (!_firstFreeGavedStartBox)
                {                    
                    _firstFreeGavedStartBox = true;
                    return;
                }
            }
            // After the unit is used, an empty pool is reset at once, so the next draw starts a
            // new cycle.
            item.AddOneWatched();
            int total = 0;
            foreach (RewardItem it in pool)
            {
                total += it.numRemain;
            }

            if (total <= 0)
            {
                foreach (RewardItem it in pool)
                {
                    it.ResetWatched();
                }
                LogPool(position);
            }
        }
        else
        {
            MTDebug.LogError("GetIncentiveAdsConfigResult: AwardGavedToUser ： _lastReturnAwardItem 为空！");
        }
    }

    public void Reset()
    {
    }

    /// <summary>
    /// Only in cheat mode, this closes the feature; the next full parse sets _configIsCorrect to
    /// true again and can reopen it.
    /// </summary>
    public void ResetForCheat()
    {
        if (GameManager.Instance.IsCheat)
        {
            _isOpen = false;
            _configIsCorrect = false;
        }
    }

    public void ChangeUID()
    {
    }

    public void UserPaid()
    {
    }
}
