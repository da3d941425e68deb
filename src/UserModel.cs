using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One player's data: coins, lives, stars, props, the main level, map tasks and skins, friends,
/// purchases, settings and the data models of the game's features (IDataModel). The player of this
/// device is the current user (CurrUser); a visited friend or a queued offline copy is not, and
/// changes to those raise no events.
/// Create reads a saved copy (SerializeToJson's output) back, or makes a new player.
/// </summary>
public class UserModel
{
    public const string FRIEND_LIST_CHANGE_EVENT = "UserModel.FRIEND_LIST_CHANGE_EVENT";
    public const string FACEBOOK_TAG_CHANGED = "UserModel.FACEBOOK_TAG_CHANGED";
    public const string OBJECT_NAME_CHANGED = "UserModel.OBJECT_NAME_CHANGED";
    public const string USER_MODEL_RESET_EVENT = "UserModel.USER_MODEL_RESET_EVENT";
    public const string ServerOverriderEvent = "UserModel.ServerOverriderEvent";
    public const string DEVIDChangeEvent = "UserModel.DEVIDChangeEvent";

    /// <summary>
    /// The version of the saved data's layout; a copy written by a newer layout is not loaded over
    /// this one (GameServerHelper compares them).
    /// </summary>
    public const int DATA_VERSION = 1;

    public enum Got1stConnGiftState
    {
        Off,
        On,
        Got,
    }

    public enum HopGamePlatform
    {
        None,
        Facebook,
    }

    private static readonly MapType[] NormalMaps = { MapType.House, MapType.Island, MapType.Downtown };

    private readonly bool _currUser;

    private string _devId = string.Empty;
    private string _fbId = string.Empty;
    private string _fbName = string.Empty;
    private int _cash;
    private MapType _currentMap = MapType.House;
    private MapType _lastMap = MapType.House;
    private MapType _topMap = MapType.House;
    private bool _soundEnabled = true;
    private bool _musicEnabled = true;

    private readonly Dictionary<PropsType, int> _props = new Dictionary<PropsType, int>();
    private readonly Dictionary<StartPropType, int> _startProps = new Dictionary<StartPropType, int>();
    private readonly Dictionary<string, TaskInfo> _tasks = new Dictionary<string, TaskInfo>();
    private readonly Dictionary<string, SkinStatus> _skins = new Dictionary<string, SkinStatus>();
    private readonly Dictionary<string, string> _objectNames = new Dictionary<string, string>();
    private readonly HashSet<string> _noticeSkins = new HashSet<string>();
    private readonly HashSet<string> _playedEvents = new HashSet<string>();
    private readonly HashSet<int> _completedTutorialIds = new HashSet<int>();
    private readonly Dictionary<string, HashSet<string>> _gotSaleItems = new Dictionary<string, HashSet<string>>();
    private readonly HashSet<int> _scoresUpdatedLevels = new HashSet<int>();
    private readonly List<PurchaseRecord> _purchaseRecords = new List<PurchaseRecord>();
    private readonly Dictionary<string, FriendModel> _friends = new Dictionary<string, FriendModel>();
    private readonly Dictionary<FriendActionType, List<MessageInfo>> _friendMessages = new Dictionary<FriendActionType, List<MessageInfo>>();
    private readonly Dictionary<Type, IDataModel> _dataModels = new Dictionary<Type, IDataModel>();
    private readonly List<IDataModel> _dataModelsInOrder = new List<IDataModel>();

    private long _nextTimeResetGetFriendList;
    private MTJSONObject _adsInfo;

    public int InstallTime;
    public int Ad_viewCount;
    public int avataId;
    public string bestFriendUid = string.Empty;
    public int visitOtherCount;
    public int currentVisitCount;
    public string getFriendListLastAccectTime = string.Empty;
    public Got1stConnGiftState got1stConnGiftServer = Got1stConnGiftState.Off;
    public bool got1stConnGiftClient;
    public HopGamePlatform LoginPlatform = HopGamePlatform.None;
    public int SyncNum;
    public bool SyncIsDirty;
    public int ConfigVersion;
    public int DataVersion = DATA_VERSION;
    public int TutorIndex;
    public bool NewTaskAvailable;
    public object OfflinelevelLog;
    public List<string> VersionRewardsList = new List<string>();
    public List<StartPropType> activeStartProps = new List<StartPropType>();
    public List<StartPropType> activeUnlimitedStartProps = new List<StartPropType>();
    public Dictionary<string, CharacterInfoModel> KnownCharacters = new Dictionary<string, CharacterInfoModel>();

    public EnergyStatus EnergyStatus { get; private set; }
    public StarInfo StarInfo { get; private set; }
    public LevelStatus LevelStatus { get; private set; }
    public PlayerRateStatus RateStatus { get; private set; }
    public LoadingTipsStatus loadingTipsStatus { get; private set; }
    public HopDailyBonusModel dailybonus { get; private set; }
    public VideoAdsModel videoAdsModel { get; private set; }
    public ChristmasModel christmasModel { get; private set; }
    public TaskLastAndNewState taskLastAndNewState { get; private set; }

    private UserModel(bool currUser)
    {
        _currUser = currUser;
        EnergyStatus = new EnergyStatus(this);
        StarInfo = new StarInfo(this);
        LevelStatus = new LevelStatus(this, 1, LevelGroupType.Main);
        RateStatus = new PlayerRateStatus();
        loadingTipsStatus = new LoadingTipsStatus();
        dailybonus = new HopDailyBonusModel();
        videoAdsModel = new VideoAdsModel(this);
        christmasModel = new ChristmasModel();
        taskLastAndNewState = new TaskLastAndNewState();

        var types = new List<Type>(ReflectionUtils.GetTypesByInterface(typeof(IDataModel)));
        var models = new List<IDataModel>();
        for (int i = 0; i < types.Count; i++)
        {
            models.Add((IDataModel)Activator.CreateInstance(types[i]));
        }
        // High priority models are read first; ties keep the name order so loading repeats exactly.
        models.Sort((a, b) =>
        {
            int c = ((int)a.GetPriority()).CompareTo((int)b.GetPriority());
            return c != 0 ? c : string.CompareOrdinal(a.GetMainKey(), b.GetMainKey());
        });
        for (int i = 0; i < models.Count; i++)
        {
            models[i].SetUserModel(this);
            _dataModels[models[i].GetType()] = models[i];
            _dataModelsInOrder.Add(models[i]);
        }
    }

    /// <summary>
    /// A user read from json (SerializeToJson's output), or a new player when json is null; with no
    /// arguments a new player who is not this device's (a blank map's owner, MapManager).
    /// </summary>
    public static UserModel Create(bool currUser = false, MTJSONObject json = null, UserDataDeserializeType type = UserDataDeserializeType.Local)
    {
        UserModel user = new UserModel(currUser);
        // The data models start from their reset state, as for a player started over; a saved user's are read over it
        // (UnlimitedStartPropModel reads its props only into the items that Reset made).
        for (int i = 0; i < user._dataModelsInOrder.Count; i++)
        {
            user._dataModelsInOrder[i].Reset();
        }
        if (json == null)
        {
            user.InitNewUser();
        }
        else
        {
            user.DeserializeFromJson(json, type);
        }
        return user;
    }

    private void InitNewUser()
    {
        _devId = NativeUtil.GetDeviceIdentifier();
        if (string.IsNullOrEmpty(_devId))
        {
            _devId = Guid.NewGuid().ToString("N");
        }
        InstallTime = (int)TimeUtil.GetUTCTimestamp();
        _cash = CommonConfig.initCash;
        EnergyStatus.Energy = EnergyStatus.MaxEnergy;
        EnergyStatus.LastEnergyTime = TimeUtil.GetUTCTimestamp();
        avataId = 1;
    }

    public bool CurrUser { get { return _currUser; } }

    #region identity and settings

    public string devId
    {
        get { return _devId; }
        set
        {
            if (_devId == value)
            {
                return;
            }
            _devId = value;
            if (_currUser)
            {
                EventManager.ExecuteEvent<string>(DEVIDChangeEvent, _devId);
            }
        }
    }

    public string fbId
    {
        get { return _fbId; }
        set
        {
            if (_fbId == value)
            {
                return;
            }
            _fbId = value;
            LoginPlatform = string.IsNullOrEmpty(_fbId) ? HopGamePlatform.None : HopGamePlatform.Facebook;
            if (_currUser)
            {
                EventManager.ExecuteEvent(FACEBOOK_TAG_CHANGED);
            }
        }
    }

    public string FbName
    {
        get { return _fbName; }
        set { _fbName = value ?? string.Empty; }
    }

    public string PlayerName
    {
        get { return GetObjectName(GameConfig.PLAY_NAME_KEY); }
    }

    public bool SoundEnabled
    {
        get { return _soundEnabled; }
        set
        {
            _soundEnabled = value;
            if (_currUser)
            {
                ModelBinder.OnPropChanged(ModelPropKey.UserSound.ToString());
            }
        }
    }

    public bool MusicEnabled
    {
        get { return _musicEnabled; }
        set
        {
            _musicEnabled = value;
            if (_currUser)
            {
                ModelBinder.OnPropChanged(ModelPropKey.UserMusic.ToString());
            }
        }
    }

    /// <summary>
    /// The name the player gave an object of the map (the player's own under GameConfig.PLAY_NAME_KEY), or "" when none.
    /// </summary>
    public string GetObjectName(string key)
    {
        string name;
        return _objectNames.TryGetValue(key, out name) ? name : string.Empty;
    }

    public static string GetObjectName(string key, UserModel user)
    {
        return user == null ? string.Empty : user.GetObjectName(key);
    }

    public bool HasObjectName(string key)
    {
        return !string.IsNullOrEmpty(GetObjectName(key));
    }

    public void SetObjectName(string key, string name)
    {
        _objectNames[key] = name ?? string.Empty;
        MarkDirty();
        if (_currUser)
        {
            EventManager.ExecuteEvent(OBJECT_NAME_CHANGED);
        }
    }

    #endregion

    #region coins

    /// <summary>Coins the player owns.</summary>
    public int Cash { get { return _cash; } }

    /// <summary>The coins as stored, which the sales compare with their thresholds.</summary>
    public int CashBase { get { return _cash; } }

    public void AddCash(int num, TrackGotSource source)
    {
        if (num <= 0)
        {
            return;
        }
        _cash += num;
        OnCashChanged();
    }

    /// <summary>
    /// Spends coins; false, and nothing spent, when the player has fewer than num.
    /// </summary>
    public bool ReduceCash(int num, UseCashSourceType source, string target = "")
    {
        if (num < 0 || num > _cash)
        {
            return false;
        }
        _cash -= num;
        OnCashChanged();
        return true;
    }

    private void OnCashChanged()
    {
        MarkDirty();
        if (_currUser)
        {
            ModelBinder.OnPropChanged(ModelPropKey.UserCash.ToString());
        }
    }

    #endregion

    #region props

    public int GetProp(PropsType type, bool includeFree)
    {
        return Count(_props, type);
    }

    public void AddProp(PropsType type, int num, TrackGotSource source)
    {
        ChangeCount(_props, type, Math.Max(0, num), ModelPropKey.UserProps);
    }

    /// <summary>
    /// Takes props away; false, and nothing taken, when the player has fewer than num.
    /// </summary>
    public bool ReduceProp(PropsType type, int num, TrackGotSource source = TrackGotSource.none)
    {
        return num >= 0 && ChangeCount(_props, type, -num, ModelPropKey.UserProps);
    }

    public int GetStartProp(StartPropType type, bool includeFree)
    {
        return Count(_startProps, type);
    }

    public void AddStartProp(StartPropType type, int num, TrackGotSource source)
    {
        ChangeCount(_startProps, type, Math.Max(0, num), ModelPropKey.UserStartProps);
    }

    public bool ReduceStartProp(StartPropType type, int num, TrackGotSource source)
    {
        return num >= 0 && ChangeCount(_startProps, type, -num, ModelPropKey.UserStartProps);
    }

    private static int Count<T>(Dictionary<T, int> counts, T key)
    {
        int num;
        return counts.TryGetValue(key, out num) ? num : 0;
    }

    private bool ChangeCount<T>(Dictionary<T, int> counts, T key, int delta, ModelPropKey changed)
    {
        int num = Count(counts, key) + delta;
        if (num < 0)
        {
            return false;
        }
        counts[key] = num;
        MarkDirty();
        if (_currUser)
        {
            ModelBinder.OnPropChanged(changed.ToString());
        }
        return true;
    }

    /// <summary>
    /// Uses one start prop the player chose for the level: true when it came from unlimited time
    /// (nothing spent), false when one was taken from the player's stock.
    /// </summary>
    public bool UseSelectedStartProp(StartPropType type)
    {
        // a chosen start prop goes on the board once
        activeStartProps.Remove(type);
        if (activeUnlimitedStartProps.Contains(type))
        {
            return true;
        }
        ReduceStartProp(type, 1, TrackGotSource.none);
        return false;
    }

    public void ClearSelectedStartProp()
    {
        activeStartProps.Clear();
        activeUnlimitedStartProps.Clear();
    }

    #endregion

    #region awards

    /// <summary>
    /// The id of an item kind in tracking and in award strings ("id.num"): the kind's name, then
    /// "-" and the subtype's name when the kind has subtypes ("StartProp-ColorBomb").
    /// </summary>
    public static string GetSystemId(SysteItemType type, object subType = null)
    {
        object sub = NormalizeSubtype(type, subType);
        if (sub == null)
        {
            return type.ToString();
        }
        return type + "-" + sub;
    }

    /// <summary>
    /// The subtype named by text for an item kind (a prop or start prop type by name or number, a
    /// skin id, a number of moves), or null for kinds without subtypes and for text that names none.
    /// </summary>
    public static object GetSystemItemSubtype(SysteItemType type, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        switch (type)
        {
            case SysteItemType.Prop:
            case SysteItemType.PropItem:
                return ParseEnum<PropsType>(text);
            case SysteItemType.StartProp:
            case SysteItemType.UnlimitedStartProp:
                return ParseEnum<StartPropType>(text);
            case SysteItemType.AutoStartProp:
                return ParseEnum<AutoStartPropType>(text);
            case SysteItemType.Skin:
                return text;
            case SysteItemType.AddStep:
                int steps;
                return int.TryParse(text, out steps) ? (object)steps : null;
            default:
                return null;
        }
    }

    private static object NormalizeSubtype(SysteItemType type, object subType)
    {
        if (subType == null)
        {
            return null;
        }
        return GetSystemItemSubtype(type, subType.ToString());
    }

    private static object ParseEnum<T>(string text) where T : struct
    {
        T value;
        if (Enum.TryParse(text, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Grants one award: coins, lives, unlimited lives (num minutes), stars, props, start props,
    /// unlimited start props (num minutes), a skin.
    /// </summary>
    public void GetAward(SystemAwardItem item, TrackGotSource source)
    {
        if (item == null || item.num <= 0)
        {
            return;
        }
        switch (item.type)
        {
            case SysteItemType.Diamond:
                AddCash(item.num, source);
                break;
            case SysteItemType.Energy:
                EnergyStatus.AddEnergy(item.num, source);
                break;
            case SysteItemType.UnlimitEnergy:
                EnergyStatus.AddUnLimitTime(item.num * TimeUtil.SECONDS_PER_MIN, source);
                EnergyStatus.UpdateUnlimitedEnergyTime(source);
                break;
            case SysteItemType.Star:
                StarInfo.AddStar(item.num, source);
                break;
            case SysteItemType.Prop:
            case SysteItemType.PropItem:
                if (item.subType is PropsType)
                {
                    AddProp((PropsType)item.subType, item.num, source);
                }
                break;
            case SysteItemType.StartProp:
                if (item.subType is StartPropType)
                {
                    AddStartProp((StartPropType)item.subType, item.num, source);
                }
                break;
            case SysteItemType.UnlimitedStartProp:
                if (item.subType is StartPropType)
                {
                    GetDataModel<UnlimitedStartPropModel>().AddTime((StartPropType)item.subType, item.num * TimeUtil.SECONDS_PER_MIN, source);
                }
                break;
            case SysteItemType.Skin:
                if (item.subType != null)
                {
                    GetSkin(item.subType.ToString(), source, true);
                }
                break;
        }
    }

    /// <summary>
    /// Grants each award, with its own tracking source.
    /// </summary>
    public void GetAward(List<SystemAwardItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            GetAward(items[i], items[i] == null ? TrackGotSource.none : items[i].trackSource);
        }
    }

    /// <summary>
    /// Grants the group of level start props: one colour bomb, one square bomb, one stripe bomb.
    /// </summary>
    public void GetAwardPreLevelGroup(TrackGotSource source)
    {
        AddStartProp(StartPropType.ColorBomb, 1, source);
        AddStartProp(StartPropType.Square, 1, source);
        AddStartProp(StartPropType.Stripe, 1, source);
    }

    #endregion

    #region levels

    /// <summary>The highest main level the player has passed (0 before the first).</summary>
    public int CurrMaxLevel
    {
        get { return LevelStatus.IsPass ? LevelStatus.Level : LevelStatus.Level - 1; }
    }

    public bool HasUpdateScoresByLevel(int level)
    {
        if (_scoresUpdatedLevels.Contains(level))
        {
            return true;
        }
        _scoresUpdatedLevels.Add(level);
        return false;
    }

    #endregion

    #region maps

    public MapType CurrentMap
    {
        get { return _currentMap; }
        set
        {
            if (_currentMap == value)
            {
                return;
            }
            _lastMap = _currentMap;
            _currentMap = value;
            int index = Array.IndexOf(NormalMaps, value);
            if (index > Array.IndexOf(NormalMaps, _topMap))
            {
                _topMap = value;
            }
            MarkDirty();
            if (_currUser)
            {
                ModelBinder.OnPropChanged(ModelPropKey.CurrentMap.ToString());
            }
        }
    }

    /// <summary>The map the player was on before the current one; loaded from the save, the map last exited.</summary>
    public MapType LastMap { get { return _lastMap; } }

    /// <summary>The furthest of the home maps (house, island, downtown) the player has reached.</summary>
    public MapType CurrentTopMap()
    {
        return _topMap;
    }

    public bool IsInNormalMap()
    {
        return Array.IndexOf(NormalMaps, _currentMap) >= 0;
    }

    #endregion

    #region tasks

    /// <summary>
    /// The player's state of a map task; a task never touched yet is made on first ask.
    /// </summary>
    public TaskInfo GetTaskInfo(string taskId)
    {
        if (string.IsNullOrEmpty(taskId))
        {
            return null;
        }
        TaskInfo info;
        if (!_tasks.TryGetValue(taskId, out info))
        {
            info = new TaskInfo(this, taskId);
            _tasks.Add(taskId, info);
        }
        return info;
    }

    /// <summary>The ids of the tasks in any of the given states.</summary>
    public List<string> GetTasks(params TaskStatus[] states)
    {
        // Every task of the table has a state, and those whose needed tasks are all finished are
        // open (a new player's first tasks, tasks an update added).
        foreach (string id in TaskConfig.Current.items.Keys)
        {
            GetTaskInfo(id).OpenIfReady(false);
        }
        var result = new List<string>();
        foreach (var pair in _tasks)
        {
            if (Array.IndexOf(states, pair.Value.Status) >= 0)
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }

    /// <summary>
    /// An object shown from a task on is shown once that task is finished; no task means always.
    /// </summary>
    public bool IsActive(string taskId)
    {
        return string.IsNullOrEmpty(taskId) || GetTaskInfo(taskId).Status == TaskStatus.Finish;
    }

    /// <summary>
    /// Shown when any of activeTasks is finished (or there are none) and none of unactiveTasks is.
    /// </summary>
    public bool IsActive(List<string> activeTasks, List<string> unactiveTasks)
    {
        bool active = activeTasks == null || activeTasks.Count == 0 || activeTasks.Exists(t => IsActive(t));
        return active && !AnyFinished(unactiveTasks);
    }

    /// <summary>
    /// Shown when every one of activeTasks is finished and none of unactiveTasks is.
    /// </summary>
    public bool IsAllActive(List<string> activeTasks, List<string> unactiveTasks)
    {
        bool active = activeTasks == null || activeTasks.TrueForAll(t => IsActive(t));
        return active && !AnyFinished(unactiveTasks);
    }

    /// <summary>
    /// Groups paired by place (a map point's): shown when no groups are given, or when for some
    /// place every task of activeTasks[i] is finished and none of unactiveTasks[i] is.
    /// </summary>
    public bool IsActive(List<List<string>> activeTasks, List<List<string>> unactiveTasks)
    {
        if (activeTasks == null || activeTasks.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < activeTasks.Count; i++)
        {
            List<string> unactive = unactiveTasks != null && i < unactiveTasks.Count ? unactiveTasks[i] : null;
            if (IsAllActive(activeTasks[i], unactive))
            {
                return true;
            }
        }
        return false;
    }

    private bool AnyFinished(List<string> tasks)
    {
        return tasks != null && tasks.Exists(t => !string.IsNullOrEmpty(t) && IsActive(t));
    }

    public bool IsEventPlayed(string eventId)
    {
        return _playedEvents.Contains(eventId);
    }

    public void AddCompletedTutorialId(int id)
    {
        _completedTutorialIds.Add(id);
        MarkDirty();
    }

    public bool IsCompletedTutorialId(int id)
    {
        return _completedTutorialIds.Contains(id);
    }

    #endregion

    #region skins

    public SkinStatus GetSkinStatus(string objId, bool create)
    {
        SkinStatus status;
        if (!_skins.TryGetValue(objId, out status) && create)
        {
            status = new SkinStatus(this, objId);
            _skins.Add(objId, status);
        }
        return status;
    }

    /// <summary>
    /// The skins unlocked together for the skin group the object belongs to, or null when it
    /// belongs to none (SkinConfig).
    /// </summary>
    public SkinStatus GetSkinGroupStatus(string objId)
    {
        string groupId = SkinConfig.Current.GetGroupIdBySkinId(objId);
        return string.IsNullOrEmpty(groupId) ? null : GetSkinStatus(groupId, true);
    }

    public Dictionary<string, SkinStatus> GetAllSkinStatuss()
    {
        return _skins;
    }

    /// <summary>
    /// Grants a skin named "objectId_skinIndex".
    /// </summary>
    public void GetSkin(string skinKey, TrackGotSource source, bool notice)
    {
        string objId;
        int index;
        SkinInfoItem.GetIdAndIndex(skinKey, out objId, out index);
        if (string.IsNullOrEmpty(objId))
        {
            MTDebug.LogError("UserModel.GetSkin: not a skin key: " + skinKey);
            return;
        }
        UnLockSkin(objId, index, source, notice);
    }

    public void UnLockSkin(string objId, int skinIndex, TrackGotSource source, bool notice)
    {
        SkinStatus status = GetSkinStatus(objId, true);
        if (!status.IsOwnSkin(skinIndex))
        {
            status.GotSkin(skinIndex, source);
            MarkDirty();
        }
    }

    /// <summary>
    /// On a visited player's map, the objects whose shown skin the visitor (owner) does not own.
    /// </summary>
    public void UpdateNoticeSkin(UserModel owner)
    {
        _noticeSkins.Clear();
        foreach (var pair in _skins)
        {
            SkinStatus own = owner.GetSkinStatus(pair.Key, false);
            if (own == null || !own.IsOwnSkin(pair.Value.CurrSkin))
            {
                _noticeSkins.Add(pair.Key);
            }
        }
    }

    /// <summary>
    /// A made-up player to visit: a copy of owner's map with the skin of fakeSkinKey shown.
    /// </summary>
    public UserModel GenerateVisit(UserModel owner, string fakeSkinKey)
    {
        UserModel visit = Create(false, owner.SerializeToJson(UserDataSerializeType.ServerFull), UserDataDeserializeType.Local);
        visit._devId = string.Empty;
        visit._fbId = string.Empty;
        visit._objectNames.Clear();
        if (!string.IsNullOrEmpty(fakeSkinKey))
        {
            string objId;
            int index;
            SkinInfoItem.GetIdAndIndex(fakeSkinKey, out objId, out index);
            if (!string.IsNullOrEmpty(objId))
            {
                visit.UnLockSkin(objId, index, TrackGotSource.Visit, false);
                visit.GetSkinStatus(objId, false).CurrSkin = index;
            }
        }
        visit.UpdateNoticeSkin(owner);
        return visit;
    }

    #endregion

    #region sales and purchases

    public bool HasGotSale(string saleId, string itemId)
    {
        HashSet<string> items;
        return _gotSaleItems.TryGetValue(saleId, out items) && items.Contains(itemId);
    }

    public int HasGotSaleCount(string saleId)
    {
        HashSet<string> items;
        return _gotSaleItems.TryGetValue(saleId, out items) ? items.Count : 0;
    }

    public void UpdateHasGotSaleItem(string saleId, string itemId)
    {
        HashSet<string> items;
        if (!_gotSaleItems.TryGetValue(saleId, out items))
        {
            items = new HashSet<string>();
            _gotSaleItems.Add(saleId, items);
        }
        items.Add(itemId);
        MarkDirty();
    }

    public bool HasPurchased()
    {
        return _purchaseRecords.Count > 0;
    }

    public bool HasPurchasedIAPKey(string iapKey)
    {
        return _purchaseRecords.Exists(r => r.IapKey == iapKey);
    }

    /// <summary>True when the player paid for anything before reaching level.</summary>
    public bool UserPaidBeforeLevel(int level)
    {
        return _purchaseRecords.Exists(r => r.Level < level);
    }

    /// <summary>The money (in cents) paid between the two times, ends included.</summary>
    public int GetPurchaseRMCount(int startTime, int endTime)
    {
        int total = 0;
        for (int i = 0; i < _purchaseRecords.Count; i++)
        {
            if (_purchaseRecords[i].Time >= startTime && _purchaseRecords[i].Time <= endTime)
            {
                total += _purchaseRecords[i].Price;
            }
        }
        return total;
    }

    /// <summary>The iap key of the dearest purchase between the two times, or null.</summary>
    public string GetExpensivestPurchaseRecord(int startTime, int endTime)
    {
        PurchaseRecord best = null;
        for (int i = 0; i < _purchaseRecords.Count; i++)
        {
            PurchaseRecord r = _purchaseRecords[i];
            if (r.Time >= startTime && r.Time <= endTime && (best == null || r.Price > best.Price))
            {
                best = r;
            }
        }
        return best == null ? null : best.IapKey;
    }

    #endregion

    #region ads

    /// <summary>
    /// The game server's answer about the interstitial ads for this player, kept until the next
    /// request clears it.
    /// </summary>
    public void RefreshAdsStatus(MTJSONObject res)
    {
        _adsInfo = res;
    }

    public void ClearAdsConfig()
    {
        _adsInfo = null;
    }

    #endregion

    #region friends

    /// <summary>
    /// Replaces the friend list with the server's; a friend's own data is kept where the server's
    /// copy leaves a field out.
    /// </summary>
    public void UpdateFriendModels(List<MTJSONObject> friendList)
    {
        var old = new Dictionary<string, FriendModel>(_friends);
        _friends.Clear();
        if (friendList != null)
        {
            for (int i = 0; i < friendList.Count; i++)
            {
                string id = friendList[i].GetString("id", string.Empty);
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                FriendModel friend;
                if (!old.TryGetValue(id, out friend))
                {
                    friend = new FriendModel(this, id);
                }
                friend.DeserializeFromJson(friendList[i]);
                _friends[id] = friend;
            }
        }
        OnFriendsChanged();
    }

    public void ClearFriendModels()
    {
        _friends.Clear();
        _friendMessages.Clear();
        OnFriendsChanged();
    }

    public FriendModel GetFriendModel(string id)
    {
        FriendModel friend;
        return id != null && _friends.TryGetValue(id, out friend) ? friend : null;
    }

    /// <summary>The friends' ids, for a request about all of them.</summary>
    public MTJSONObject GetFriendModelsJson()
    {
        MTJSONObject list = MTJSONObject.CreateList();
        foreach (var id in _friends.Keys)
        {
            list.Add(id);
        }
        return list;
    }

    public int GetFriendCount()
    {
        return _friends.Count;
    }

    public int GetFBFriendCount()
    {
        int count = 0;
        foreach (var friend in _friends.Values)
        {
            if (friend.IsFbFriend)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// With action None: the friends of that kind, best first. With another action: the friends
    /// who have a message of that action waiting.
    /// </summary>
    public List<FriendModel> GetFriendsByType(FriendActionType action, FriendType friendType)
    {
        var result = new List<FriendModel>();
        if (action == FriendActionType.None)
        {
            foreach (var friend in _friends.Values)
            {
                if (friend.isFriendType(friendType))
                {
                    result.Add(friend);
                }
            }
            result.Sort();
            return result;
        }
        List<MessageInfo> messages;
        if (_friendMessages.TryGetValue(action, out messages))
        {
            for (int i = 0; i < messages.Count; i++)
            {
                FriendModel friend = GetFriendModel(messages[i].id);
                if (friend != null && friend.isFriendType(friendType) && !result.Contains(friend))
                {
                    result.Add(friend);
                }
            }
        }
        return result;
    }

    public void UpdateFriendsByType(FriendActionType action, List<MessageInfo> infos)
    {
        _friendMessages[action] = infos ?? new List<MessageInfo>();
        OnFriendsChanged();
    }

    public void UpdateGiftSended(List<MTJSONObject> sentList)
    {
        MarkGifts(sentList, true);
    }

    public void UpdateGiftAsked(List<MTJSONObject> askedList)
    {
        MarkGifts(askedList, false);
    }

    private void MarkGifts(List<MTJSONObject> list, bool sent)
    {
        var ids = new HashSet<string>();
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ids.Add(list[i].GetString("id", list[i].s));
            }
        }
        foreach (var friend in _friends.Values)
        {
            if (sent)
            {
                friend.GiftSended = ids.Contains(friend.Id);
            }
            else
            {
                friend.GiftAsked = ids.Contains(friend.Id);
            }
        }
        OnFriendsChanged();
    }

    /// <summary>
    /// Sends a gift (lives) to a friend through the game server; the friend is marked as sent to.
    /// </summary>
    public void SendGift(FriendModel friend, SysteItemType type, int subType, SocialTrackSource source)
    {
        if (friend == null || friend.GiftSended)
        {
            return;
        }
        friend.GiftSended = true;
        GameServerHelper.Instance.CurrUserSendGift(this, new List<FriendModel> { friend });
        OnFriendsChanged();
    }

    /// <summary>
    /// The friend list is asked for again no sooner than an hour after the last answer.
    /// </summary>
    public void RefreshNextTimeResetGetFriendListTime()
    {
        _nextTimeResetGetFriendList = TimeUtil.GetUTCTimestamp() + 3600;
    }

    /// <summary>
    /// The first Facebook connection's gift can be given when the server has not given it and
    /// this device has not either.
    /// </summary>
    public bool CouldReward1stConnGift()
    {
        return got1stConnGiftServer == Got1stConnGiftState.Off && !got1stConnGiftClient;
    }

    private void OnFriendsChanged()
    {
        if (_currUser)
        {
            EventManager.ExecuteEvent<UserModel>(FRIEND_LIST_CHANGE_EVENT, this);
        }
    }

    #endregion

    #region data models

    public T GetDataModel<T>() where T : class, IDataModel
    {
        IDataModel model;
        return _dataModels.TryGetValue(typeof(T), out model) ? (T)model : null;
    }

    #endregion

    #region login and reset

    /// <summary>
    /// The player comes back (launch or resume): lives recover for the time away, a new day's
    /// bonus is checked.
    /// </summary>
    public void OnUserLogin(bool launch)
    {
        EnergyStatus.RecoverLife(true);
        if (launch)
        {
            videoAdsModel.InitUnlockLimit();
        }
    }

    /// <summary>
    /// The player leaves (pause, quit, or the day ends); the data is marked to sync.
    /// </summary>
    public void OnUserLogout(bool dayEnd)
    {
        MarkDirty();
    }

    /// <summary>
    /// Starts the player over (cheat): a new player on this device.
    /// </summary>
    public void Reset()
    {
        string keepDevId = _devId;
        DeserializeFromJson(Create(_currUser, null, UserDataDeserializeType.Local).SerializeToJson(UserDataSerializeType.Local), UserDataDeserializeType.Local);
        _devId = keepDevId;
        for (int i = 0; i < _dataModelsInOrder.Count; i++)
        {
            _dataModelsInOrder[i].Reset();
        }
        if (_currUser)
        {
            EventManager.ExecuteEvent<UserModel>(USER_MODEL_RESET_EVENT, this);
        }
    }

    /// <summary>
    /// The game server's copy of this player's data replaces this one (the player chose it,
    /// UserSyncChooseBox).
    /// </summary>
    public void OverrideWithServerData(MTJSONObject serverData)
    {
        DeserializeFromJson(serverData, UserDataDeserializeType.ServerOverride);
        SyncIsDirty = false;
        if (_currUser)
        {
            EventManager.ExecuteEvent(ServerOverriderEvent);
            EventManager.ExecuteEvent<bool>(PurchaseRecord.PurchaseRecordUpdateEvent, true);
        }
    }

    private void MarkDirty()
    {
        SyncIsDirty = true;
    }

    #endregion

    #region serialization

    public MTJSONObject SerializeToJson(UserDataSerializeType type = UserDataSerializeType.Local)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("devId", _devId);
        json.Set("fbId", _fbId);
        json.Set("fbName", _fbName);
        json.Set("dataVersion", DataVersion);
        json.Set("configVersion", ConfigVersion);
        json.Set("syncNum", SyncNum);
        json.Set("installTime", InstallTime);
        json.Set("cash", _cash);
        json.Set("star", StarInfo.Star);
        json.Set("starInfo", StarInfo.SerializeToJson());
        json.Set("energy", EnergyStatus.SerializeToJson());
        json.Set("levelStatus", LevelStatus.SerializeToJson(type));
        // the map being exited: a launch finds it as LastMap and reopens it (HopEnvController.LoadMap)
        json.Set("lastMap", (int)_currentMap);
        json.Set("topMap", (int)_topMap);
        json.Set("props", EnumDictToJson(_props));
        json.Set("startProps", EnumDictToJson(_startProps));

        MTJSONObject tasks = MTJSONObject.CreateDict();
        foreach (var pair in _tasks)
        {
            tasks.Set(pair.Key, pair.Value.SerializeToJson());
        }
        json.Set("tasks", tasks);

        MTJSONObject skins = MTJSONObject.CreateDict();
        foreach (var pair in _skins)
        {
            skins.Set(pair.Key, pair.Value.SerializeToJson());
        }
        json.Set("skins", skins);

        MTJSONObject names = MTJSONObject.CreateDict();
        foreach (var pair in _objectNames)
        {
            names.Set(pair.Key, pair.Value);
        }
        json.Set("objectNames", names);

        MTJSONObject characters = MTJSONObject.CreateDict();
        foreach (var pair in KnownCharacters)
        {
            characters.Set(pair.Key, pair.Value.SerializeToJson());
        }
        json.Set("knownCharacters", characters);

        MTJSONObject sales = MTJSONObject.CreateDict();
        foreach (var pair in _gotSaleItems)
        {
            sales.Set(pair.Key, StringsToJson(pair.Value));
        }
        json.Set("gotSaleItems", sales);

        MTJSONObject purchases = MTJSONObject.CreateList();
        for (int i = 0; i < _purchaseRecords.Count; i++)
        {
            purchases.Add(_purchaseRecords[i].SerializeToJson());
        }
        json.Set("purchaseRecords", purchases);

        MTJSONObject tutorials = MTJSONObject.CreateList();
        foreach (int id in _completedTutorialIds)
        {
            tutorials.Add(id);
        }
        json.Set("completedTutorialIds", tutorials);
        json.Set("playedEvents", StringsToJson(_playedEvents));
        json.Set("versionRewards", StringsToJson(VersionRewardsList));

        json.Set("avataId", avataId);
        json.Set("bestFriendUid", bestFriendUid);
        json.Set("adViewCount", Ad_viewCount);
        json.Set("visitOtherCount", visitOtherCount);
        json.Set("currentVisitCount", currentVisitCount);
        json.Set("got1stConnGiftServer", (int)got1stConnGiftServer);
        json.Set("got1stConnGiftClient", got1stConnGiftClient);
        json.Set("tutorIndex", TutorIndex);
        json.Set("newTaskAvailable", NewTaskAvailable);
        json.Set("soundEnabled", _soundEnabled);
        json.Set("musicEnabled", _musicEnabled);
        json.Set("rateStatus", RateStatus.SerializeToJson());
        json.Set("loadingTips", loadingTipsStatus.SerializeToJson());
        json.Set("dailyBonus", dailybonus.SerializeToJson());
        json.Set("videoAds", videoAdsModel.SerializeToJson());
        if (_currUser)
        {
            // The mail box (MailManager) is this device's player's: its kept mails, got-counts and version mark.
            json.Set("mailBox", MailManager.current.SerializeToJson());
        }

        if (type != UserDataSerializeType.ServerFull)
        {
            MTJSONObject friends = MTJSONObject.CreateList();
            foreach (var friend in _friends.Values)
            {
                friends.Add(friend.SerializeToJson());
            }
            json.Set("friends", friends);
        }

        // Each data model keeps what it keeps for this kind of copy (none when it gives null).
        MTJSONObject models = MTJSONObject.CreateDict();
        for (int i = 0; i < _dataModelsInOrder.Count; i++)
        {
            IDataModel model = _dataModelsInOrder[i];
            MTJSONObject data = model.SerializeToJson(type);
            if (data != null)
            {
                models.Set(model.GetMainKey(), data);
            }
        }
        json.Set("dataModels", models);
        return json;
    }

    private void DeserializeFromJson(MTJSONObject json, UserDataDeserializeType type)
    {
        _devId = json.GetString("devId", _devId);
        _fbId = json.GetString("fbId", _fbId);
        LoginPlatform = string.IsNullOrEmpty(_fbId) ? HopGamePlatform.None : HopGamePlatform.Facebook;
        _fbName = json.GetString("fbName", _fbName);
        DataVersion = json.GetInt("dataVersion", DataVersion);
        ConfigVersion = json.GetInt("configVersion", ConfigVersion);
        SyncNum = json.GetInt("syncNum", SyncNum);
        InstallTime = json.GetInt("installTime", InstallTime);
        _cash = json.GetInt("cash", _cash);

        MTJSONObject part = json.Get("starInfo");
        if (part != null)
        {
            StarInfo.DeserializeFromJson(part);
        }
        part = json.Get("energy");
        if (part != null)
        {
            EnergyStatus.DeserializeFromJson(part);
        }
        part = json.Get("levelStatus");
        if (part != null)
        {
            // A passed level is saved as the next one (LevelStatus), as after leaving the level.
            LevelStatus.DeserializeFromJson(part, type);
        }

        _lastMap = (MapType)json.GetInt("lastMap", (int)_lastMap);
        _topMap = (MapType)json.GetInt("topMap", (int)_topMap);
        JsonToEnumDict(json.Get("props"), _props);
        JsonToEnumDict(json.Get("startProps"), _startProps);

        part = json.Get("tasks");
        if (part != null && part.dict != null)
        {
            _tasks.Clear();
            foreach (var pair in part.dict)
            {
                var info = new TaskInfo(this, pair.Key);
                info.DeserializeFromJson(pair.Value);
                _tasks.Add(pair.Key, info);
            }
        }
        part = json.Get("skins");
        if (part != null && part.dict != null)
        {
            _skins.Clear();
            foreach (var pair in part.dict)
            {
                var status = new SkinStatus(this, pair.Key);
                status.DeserializeFromJson(pair.Value);
                _skins.Add(pair.Key, status);
            }
        }
        part = json.Get("objectNames");
        if (part != null && part.dict != null)
        {
            _objectNames.Clear();
            foreach (var pair in part.dict)
            {
                _objectNames[pair.Key] = pair.Value.s;
            }
        }
        part = json.Get("knownCharacters");
        if (part != null && part.dict != null)
        {
            KnownCharacters.Clear();
            foreach (var pair in part.dict)
            {
                var character = new CharacterInfoModel();
                character.DeserializeFromJson(pair.Value);
                KnownCharacters[pair.Key] = character;
            }
        }
        part = json.Get("gotSaleItems");
        if (part != null && part.dict != null)
        {
            _gotSaleItems.Clear();
            foreach (var pair in part.dict)
            {
                _gotSaleItems[pair.Key] = new HashSet<string>(JsonToStrings(pair.Value));
            }
        }
        part = json.Get("purchaseRecords");
        if (part != null && part.list != null)
        {
            _purchaseRecords.Clear();
            for (int i = 0; i < part.list.Count; i++)
            {
                var record = new PurchaseRecord();
                record.DeserializeFromJson(part.list[i]);
                _purchaseRecords.Add(record);
            }
        }
        part = json.Get("completedTutorialIds");
        if (part != null && part.list != null)
        {
            _completedTutorialIds.Clear();
            for (int i = 0; i < part.list.Count; i++)
            {
                _completedTutorialIds.Add(part.list[i].i);
            }
        }
        part = json.Get("playedEvents");
        if (part != null)
        {
            _playedEvents.Clear();
            _playedEvents.UnionWith(JsonToStrings(part));
        }
        part = json.Get("versionRewards");
        if (part != null)
        {
            VersionRewardsList = JsonToStrings(part);
        }

        avataId = json.GetInt("avataId", avataId);
        bestFriendUid = json.GetString("bestFriendUid", bestFriendUid);
        Ad_viewCount = json.GetInt("adViewCount", Ad_viewCount);
        visitOtherCount = json.GetInt("visitOtherCount", visitOtherCount);
        currentVisitCount = json.GetInt("currentVisitCount", currentVisitCount);
        got1stConnGiftServer = (Got1stConnGiftState)json.GetInt("got1stConnGiftServer", (int)got1stConnGiftServer);
        got1stConnGiftClient = json.GetBool("got1stConnGiftClient", got1stConnGiftClient);
        TutorIndex = json.GetInt("tutorIndex", TutorIndex);
        NewTaskAvailable = json.GetBool("newTaskAvailable", NewTaskAvailable);
        _soundEnabled = json.GetBool("soundEnabled", _soundEnabled);
        _musicEnabled = json.GetBool("musicEnabled", _musicEnabled);
        part = json.Get("rateStatus");
        if (part != null)
        {
            RateStatus.DeserializeFromJson(part);
        }
        part = json.Get("loadingTips");
        if (part != null)
        {
            loadingTipsStatus.DeserializeFromJson(part);
        }
        part = json.Get("dailyBonus");
        if (part != null)
        {
            dailybonus.DeserializeFromJson(part);
        }
        part = json.Get("videoAds");
        if (part != null)
        {
            videoAdsModel.DeserializeFromJson(part);
        }
        part = json.Get("mailBox");
        if (_currUser && part != null)
        {
            // Cleared first, as a load starts the box empty (MailManager.Clear).
            MailManager.current.Clear();
            MailManager.current.DeserializeFromJson(part);
        }
        part = json.Get("friends");
        if (part != null && part.list != null)
        {
            _friends.Clear();
            for (int i = 0; i < part.list.Count; i++)
            {
                var friend = new FriendModel(this);
                friend.DeserializeFromJson(part.list[i]);
                if (!string.IsNullOrEmpty(friend.Id))
                {
                    _friends[friend.Id] = friend;
                }
            }
        }

        part = json.Get("dataModels");
        for (int i = 0; i < _dataModelsInOrder.Count; i++)
        {
            IDataModel model = _dataModelsInOrder[i];
            MTJSONObject data = part == null ? null : part.Get(model.GetMainKey());
            if (data != null)
            {
                model.DeserializeFromJson(data, type);
            }
        }
    }

    private static MTJSONObject EnumDictToJson<T>(Dictionary<T, int> dict)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        foreach (var pair in dict)
        {
            json.Set(pair.Key.ToString(), pair.Value);
        }
        return json;
    }

    private static void JsonToEnumDict<T>(MTJSONObject json, Dictionary<T, int> dict) where T : struct
    {
        if (json == null || json.dict == null)
        {
            return;
        }
        dict.Clear();
        foreach (var pair in json.dict)
        {
            T key;
            if (Enum.TryParse(pair.Key, out key))
            {
                dict[key] = pair.Value.i;
            }
        }
    }

    private static MTJSONObject StringsToJson(IEnumerable<string> items)
    {
        MTJSONObject json = MTJSONObject.CreateList();
        foreach (var item in items)
        {
            json.Add(item);
        }
        return json;
    }

    private static List<string> JsonToStrings(MTJSONObject json)
    {
        var result = new List<string>();
        if (json != null && json.list != null)
        {
            for (int i = 0; i < json.list.Count; i++)
            {
                result.Add(json.list[i].s);
            }
        }
        return result;
    }

    #endregion
}
