/*
 * Tracks, for each start-prop type, a window of free use measured in UTC seconds, plus whether its
 * tutorial has been shown. Reset fills the dictionary with one item model per enum value 1 to 3.
 * Lookups, AddTime and deserialization only act on types already present and log otherwise, so
 * Reset must run before they have any effect. Each UnlimitedItemModel keeps an end timestamp and
 * the last clock reading it saw, and TryCorrectTime reconciles the two before every read, add and
 * save. SetUserModel must be called before either serialization method, since both dereference
 * _userModel.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

// 无限道具
public class UnlimitedStartPropModel : IDataModel {
    public const string SERIALIZE_KEY_MAIN = "UnlimitedStartPropModel";
    public const string SERIALIZE_KEY_PROP_LIST = "propList";
    public const string SERIALIZE_KEY_TUTOR_SHOWED = "tutorialShowed";
    private UserModel _userModel;

    private bool _tutorialShowed = false;
    public bool tutorialShowed {
        get { return _tutorialShowed; }
        set { _tutorialShowed = value; }
    }

    /// <summary>
    /// True only when the tutorial flag is unset and at least one prop has time left. Reading
    /// remainTime runs TryCorrectTime, so this check can reset expired items as a side effect.
    /// </summary>
    public bool CanShowTutor()
    {
        if (tutorialShowed) {
            return false;
        }
        foreach (var item_inner in _props.Values) {
            if(item_inner.remainTime > 0) return true;
        }
        return false;
    }

    /// <summary>
    /// Empty until Reset fills it, so every type lookup fails before then.
    /// </summary>
    private Dictionary<StartPropType, UnlimitedItemModel> _props = new Dictionary<StartPropType, UnlimitedItemModel>();

    public UnlimitedStartPropModel() {}

    public UnlimitedItemModel GetPropModel(StartPropType startPropType)
    {
        if (!_props.ContainsKey(startPropType)) {
            MTDebug.LogError("[UnlimitedStartPropModel]GetPropModel:" + startPropType.ToString());
            return null;
        }

        return _props[startPropType];
    }

    /// <summary>
    /// The cast drops the fractional part, so 59.7 seconds left returns 59. An unknown type returns
    /// 0, the same value as an expired window.
    /// </summary>
    public int GetRemainTime(StartPropType startPropType)
    {
        if (!_props.ContainsKey(startPropType)) {
            MTDebug.LogError("[UnlimitedStartPropModel]GetRemainTime:" + startPropType.ToString());
            return 0;
        }
        return (int)_props[startPropType].remainTime;
    }

    /// <summary>
    /// Negative seconds are passed through and shorten the window; unknown types are logged and
    /// ignored.
    /// </summary>
    public void AddTime(StartPropType startPropType, int seconds, TrackGotSource trackSource)
    {
        if (!_props.ContainsKey(startPropType)) {
            MTDebug.LogError("[UnlimitedStartPropModel]AddTime:" + startPropType.ToString());
            return;
        }
        _props[startPropType].AddTimeSeconds(seconds, trackSource);
    }

    public DataModelPriority GetPriority() {
        return DataModelPriority.High;
    }

    public string GetMainKey() {
        return SERIALIZE_KEY_MAIN;
    }

    public void SetUserModel(UserModel user)
    {
        this._userModel = user;
    }

    
    /// <summary>
    /// Returns null when there is no current user, and callers must allow for that. Each prop is
    /// keyed by its enum's integer value as a string, for example type 2 becomes "2".
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!_userModel.CurrUser) {
            return null;
        }

        MTJSONObject jsonMain = MTJSONObject.CreateDict();
        jsonMain.Add(SERIALIZE_KEY_TUTOR_SHOWED, tutorialShowed);

        MTJSONObject propsJson = MTJSONObject.CreateDict();
        foreach (var kvPair in _props) {
            propsJson.Add(((int)kvPair.Key).ToString(), kvPair.Value.SerializeToJson(type));
        }

        jsonMain.Add(SERIALIZE_KEY_PROP_LIST, propsJson);
        return jsonMain;
    }

    /// <summary>
    /// Null or empty data leaves the current state as it is, and a missing tutorial flag keeps its
    /// current value. Props that are absent from the JSON keep their state.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (!_userModel.CurrUser) {
            return;
        }
        
        if (jsonData == null)
            return;
        if (jsonData.count == 0)
            return;
        
        
        tutorialShowed = jsonData.GetBool(SERIALIZE_KEY_TUTOR_SHOWED, tutorialShowed);
        
        MTJSONObject propsJson = jsonData.Get(SERIALIZE_KEY_PROP_LIST);
        if (propsJson == null) {
            Debug.LogError("[UnlimitedStartPropModel:DeserializeFromJson]: json is null");
            return;
        }

        if (!propsJson.isDict) {
            Debug.LogError("[UnlimitedStartPropModel:DeserializeFromJson]: json is not dic");
            return;
        }

        foreach (var kvPair in propsJson.dict) {
            string strKey = kvPair.Key;
            int intKey = 0;
            if (!int.TryParse(strKey, out intKey)) {
                MTDebug.LogError("[UnlimitedStartPropModel]DeserializeFromJson:" + strKey);
                continue;
            }
            // Any integer can be cast to the enum, so the ContainsKey check below is what skips
            // values that Reset did not create.
            StartPropType type_enum = (StartPropType)intKey;
            if (!_props.ContainsKey(type_enum)) {
                MTDebug.LogError("[UnlimitedStartPropModel]DeserializeFromJson:" + type_enum.ToString());
                continue;
            }
            _props[type_enum].DeserializeFromJson(kvPair.Value, type);
        }
    }


    /// <summary>
    /// Creates exactly three entries, for enum values 1, 2 and 3; value 0 and anything above 3 get
    /// no entry. Each item starts with no active window.
    /// </summary>
    public void Reset() {
        tutorialShowed = false;
        _props = new Dictionary<StartPropType, UnlimitedItemModel>();
        for (int i = 1; i < 4; i++) {
            StartPropType type = (StartPropType)i;
            _props.Add(type, new UnlimitedItemModel(type));
        }
    }


    // 更换uid时执行，为了不出错
    public void ChangeUID() {

    }


    // 对应于每一种StartPropType的数据
    public class UnlimitedItemModel {
        public StartPropType type;

        /// <summary>
        /// UTC second at which free use ends; 0 or less means there is no active window.
        /// </summary>
        public double nextOverTime = 0;
        /// <summary>
        /// Last UTC time seen, kept so that a clock moved backwards can be detected.
        /// </summary>
        public double lastRefreshTime = 0;

        public UnlimitedItemModel(StartPropType propType)
        {
            type = propType;
            Reset();
        }

        /// <summary>
        /// Seconds of free use left. Corrects against the clock first and never goes below 0, so it
        /// is 0 after expiry, when Reset sets nextOverTime to 0 and lastRefreshTime to now.
        /// </summary>
        public double remainTime {
            get {
                TryCorrectTime();
                return System.Math.Max(0d, nextOverTime - lastRefreshTime);
            }
        }

        // 增加时间，seconds可以为负数
        public void AddTimeSeconds(int seconds, TrackGotSource trackSource)
        {
            TryCorrectTime();
            if (nextOverTime <= 0) {
                nextOverTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
            }
            nextOverTime += seconds;
            // Catches negative additions that move the end into the past. With 100 s left, adding
            // -300 puts the end 200 s ago, so the item resets to 0.
            TryCorrectTime();
            // Reports the change and the seconds left after it, clamped at 0.
            Tracker.Instance.TrackGotProp(UserModel.GetSystemId(SysteItemType.UnlimitedStartProp, type), 
                seconds, trackSource, (int)System.Math.Max(0d, nextOverTime - lastRefreshTime));
        }

        /// <summary>
        /// Either field at 0 or the end already passed resets the item. If the clock reads earlier
        /// than lastRefreshTime, the end moves back by the same gap so the time left is unchanged:
        /// last=1000, end=1600, now=900 gives end=1500, still 600 s left. Otherwise lastRefreshTime
        /// becomes now, so the time left is end minus now.
        /// </summary>
        public void TryCorrectTime()
        {
            if (nextOverTime <= 0 || lastRefreshTime <= 0) {
                Reset();
                return;
            }
            double now = TimeUtil.GetUTCTimestamp();
            if (now > nextOverTime) {
                Reset();
                return;
            }
            if (now < lastRefreshTime) {
                // 玩家改系统时间了，取消差值
                double changeSeconds = lastRefreshTime - now;
                lastRefreshTime = now;
                nextOverTime -= changeSeconds;
            } else {
                lastRefreshTime = now;
            }
        }

        /// <summary>
        /// Correcting before writing stores current values, so an expired window is saved as 0.
        /// </summary>
        public MTJSONObject SerializeToJson(UserDataSerializeType type)
        {
            TryCorrectTime();
            var jsonData = MTJSONObject.CreateDict();
            jsonData.Add("nextOverTime", nextOverTime);
            jsonData.Add("lastRefreshTime", lastRefreshTime);
            return jsonData;
        }


        public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
        {
            if (jsonData == null) return;

            // Missing fields default to 0, and the TryCorrectTime call below turns that into a
            // reset.
            nextOverTime = jsonData.GetDouble("nextOverTime", 0);
            lastRefreshTime = jsonData.GetDouble("lastRefreshTime", 0);
            TryCorrectTime();
        }

        public void Reset()
        {
            nextOverTime = 0;
            lastRefreshTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        }
    }
}
