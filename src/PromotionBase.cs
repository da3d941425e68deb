/*
 * Runs timed in-app purchase promotions: each subclass supplies its purchase keys, UI types,
 * activity type and event name, and gets a lazily created singleton. Init registers activity and
 * purchase listeners, loads saved user data, resolves the gift list and restores any saved open or
 * preopen state. After that, CheckOpen and BlockSceneCheck poll the controller's period and
 * remaining time. SetOpenStatus and SetPreopenStatus persist each change to the user model and
 * broadcast it, and a purchase result can close the promotion once every gift is bought.
 * Visibility of the map entry is announced by FireStateChangeEvent, which is deferred when assets
 * were not ready at opening.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// T is the concrete subclass itself, so each promotion type has its own static _instance.
/// </summary>
public abstract class PromotionBase<T> : IPromotion where T : IPromotion, new()
{
    #region config
    /// <summary>
    /// These config fields are assigned only in the constructor, from the abstract getters.
    /// </summary>
    private string _stateChangedEventName;
    private Type _mapButtonType;
    private Type _mainUIType;
    private Type _preopenUIType;
    private ActivityType _promotionType;
    #endregion

    #region state
    /// <summary>
    /// These are the raw flags as last set by SetOpenStatus and SetPreopenStatus; IsOpen and
    /// IsPreOpen also require remaining time above zero.
    /// </summary>
    protected bool _isOpen;
    protected bool _isPreopen;
    #endregion

    /// <summary>
    /// The controller property fills this lazily; it stays null while ActivityManager has no
    /// instance or returns no controller.
    /// </summary>
    private ActivityController _controller;
    protected IPromotionUserModel _userModel;

    /// <summary>
    /// RefreshNeedAutoShowMainUI sets this when a day boundary has passed since the last auto
    /// popup; a successful popup, closing and Reset all clear it.
    /// </summary>
    protected bool _isNeedAutoShowPromotioinMainUI;

    /// <summary>
    /// This is set at the end of Init; until then, status changes skip Reset, the open, preopen and
    /// close hooks, and open tracking.
    /// </summary>
    private bool _inited;
    /// <summary>
    /// Records that the promotion opened or preopened before its assets were ready, so
    /// BlockSceneCheck can fire the state event once they are.
    /// </summary>
    private bool _fireStateChangeEventWhileAssetsReady;

    #region 配置数据初始化
    protected abstract string[] GetIAPKeys();
    protected abstract Type GetMapButtonType();
    public abstract string MapButtonPath { get; }
    protected abstract Type GetMainUIType();
    protected abstract Type GetPreopenUIType();
    protected abstract ActivityType GetPromotionType();
    protected abstract string GetStateChangedEventName();
    #endregion

    /// <summary>
    /// The overridden getters run here before the subclass constructor body, so they must not
    /// depend on anything that body sets.
    /// </summary>
    protected PromotionBase()
    {
        _mapButtonType = GetMapButtonType();
        _mainUIType = GetMainUIType();
        _preopenUIType = GetPreopenUIType();
        _promotionType = GetPromotionType();
        _stateChangedEventName = GetStateChangedEventName();
    }

    #region singleton
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // The instance is created on first access with new T(); creating it does not call
                // Init.
                _instance = new T();
            }
            return _instance;
        }
    }
    #endregion

    #region property
    //资源是否已经ready了
    protected virtual bool AssetsReady
    {
        get
        {
            // False when no controller has been resolved.
            return controller != null && controller.IsResReady;
        }
    }

    public Type MapButtonType
    {
        get { return _mapButtonType; }
    }

    public ActivityType PromotionType
    {
        get { return _promotionType; }
    }

    public Type MainUIType
    {
        get { return _mainUIType; }
    }

    public Type PreopenUIType
    {
        get { return _preopenUIType; }
    }

    public virtual bool CanShow
    {
        // The entry shows in either window, but only after assets load; for example, preopen with
        // time left while assets still load gives false.
        get { return AssetsReady && (IsPreOpen || IsOpen); }
    }

    //所有内购
    protected IGameIapItem[] _allGift = new IGameIapItem[0];
    public IGameIapItem[] AllGift
    {
        get
        {
            // A failed InitGifts leaves the array empty, so each later read retries the lookup;
            // the Combination subclasses rely on this after their Reset empties it.
            if (_allGift == null || _allGift.Length == 0)
            {
                InitGifts();
            }
            return _allGift;
        }
    }

    //预告期(提前)
    public bool IsPreOpen
    {
        // The stored flag and the live remaining time must both agree, so the window lapsing makes
        // this false even before RefreshPreopenStatus clears the flag.
        get { return _isPreopen && GetPreOpenLeftTime() > 0; }
    }

    //活动期内
    public bool IsOpen
    {
        // GetCurrentGiftLeftTime also returns -1 while no gifts are resolved, so a promotion
        // without gifts never counts as open.
        get { return _isOpen && GetCurrentGiftLeftTime() > 0; }
    }

    public int OpenLevel
    {
        get
        {
            int level = 0;
            if (controller != null)
            {
                level = controller.GetConfig().Level;
            }
            return level;
        }
    }

    public long OpenTime
    {
        get
        {
            // Prefers the controller config, then the UTC time that SetOpenStatus stamped on a
            // local user model, and otherwise returns 0.
            if (controller != null)
            {
                return controller.GetConfig().OpenTime;
            }
            if (userModel is PromotionLocalUserModelBase)
            {
                return ((PromotionLocalUserModelBase)userModel).PromotionOpenTime;
            }
            return 0L;
        }
    }

    public ActivityController controller
    {
        get
        {
            // A null result is not cached, so each read retries until a controller is found; once
            // found, it is kept.
            if (_controller == null && Singleton<ActivityManager>.Instance != null)
            {
                _controller = Singleton<ActivityManager>.Instance.GetController(PromotionType);
            }
            return _controller;
        }
    }

    public virtual IPromotionUserModel userModel
    {
        get
        {
            if (_userModel == null && controller != null)
            {
                // Cached the same way; a user model that is not an IPromotionUserModel yields null
                // and is retried on the next read.
                _userModel = controller.GetUserModel() as IPromotionUserModel;
            }
            return _userModel;
        }
    }
    #endregion

    public void Init()
    {
        // Order matters: listeners come first, the saved model loads before its flags are read,
        // gifts resolve before the left-time checks that need a non-empty AllGift, and _inited is
        // set only after the restore so it does not rerun Reset, hooks or open tracking.
        RegisterEvents();
        InitUserModel();
        InitGifts();
        CheckIfAlreadyMarkedOpenOrPreopen();
        _inited = true;
        OnInited();
    }

    #region 检测所有IAP生成_allGift
    /// <summary>
    /// A reused scratch list, cleared at the start of each build.
    /// </summary>
    private List<IGameIapItem> tempGiftList = new List<IGameIapItem>();

    private void InitGifts()
    {
        // Emptied up front so that any early return below leaves no gifts rather than stale ones.
        _allGift = new IGameIapItem[0];

        tempGiftList.Clear();
        if (GameIAPConfig.Instance != null)
        {
            string[] keys = GetIAPKeys();
            foreach (var key in keys)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    IGameIapItem item = GameIAPConfig.Instance.GetIAPItemByKey(key);
                    if (item != null)
                    {
                        tempGiftList.Add(item);
                    }
                    else
                    {
                        // One missing or empty key aborts the whole build: keys [A, B, C] with B
                        // missing leave AllGift empty, not [A].
                        BelraNo.LogErrorFormat("[Promotion] {0} Can't find iapItem with iapkey={1} in GameIAPConfig", PromotionType, key);
                        return;
                    }
                }
                else
                {
                    BelraNo.LogErrorFormat("[Promotion] {0} has empty iapkey", PromotionType);
                    return;
                }
            }
        }
        else
        {
            BelraNo.LogErrorFormat("[Promotion] GameIAPConfig.Instance is null when {0} init", PromotionType);
            return;
        }

        if (tempGiftList.Count == 0)
        {
            return;
        }

        _allGift = tempGiftList.ToArray();
    }
    #endregion

    #region event
    private void RegisterEvents()
    {
        // These events fire for every activity type; each handler filters on PromotionType.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnReceiveActivityPreOpenEvent);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnReceiveActivityOpenEvent);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnReceiveActivityClosedEvent);
        // Purchase results arrive for all items; the handler ignores any that do not match a gift
        // in AllGift.
        EventManager.RegisterEvent<PurchaseResult>(SolreTraBillingHelper.PurchaseResultEvent, OnReceivePurchaseResultEvent);
    }

    protected void FireStateChangeEvent()
    {
        EventManager.ExecuteEvent(_stateChangedEventName);
        // The global notification carries the entry button type, the current CanShow value and
        // MapButtonPath.
        EventManager.ExecuteEvent<Type, bool, string>("ON_ENTRY_STAGE_CHANGED", MapButtonType, CanShow, MapButtonPath);
    }
    #endregion

    #region 状态管理
    private void CheckIfAlreadyMarkedOpenOrPreopen()
    {
        if (userModel != null)
        {
            // Refreshes only when saved data marked the promotion open or preopened; open is
            // refreshed before preopen.
            if (userModel.IsPromotionOpened || userModel.IsPromotionPreopened)
            {
                RefreshOpenStatus();
                RefreshPreopenStatus();
            }
        }
    }

    public void CheckOpen(PromotionCheckPoint checkPoint)
    {
        // Polls only while neither flag is set and the checkpoint qualifies (MapScene by default);
        // once a flag is set, BlockSceneCheck does the refreshing.
        if (!_isPreopen && !_isOpen && IsCheckOpenPoint(checkPoint))
        {
            RefreshOpenStatus();
            RefreshPreopenStatus();
        }
    }

    /// <summary>
    /// Does nothing unless a flag is already set; it returns true as soon as the before hook, the
    /// automatic popup or the after hook takes action, tried in that order.
    /// </summary>
    public bool BlockSceneCheck()
    {
        if (_isPreopen || _isOpen)
        {
            RefreshOpenStatus();
            RefreshPreopenStatus();

            if (IsOpen || IsPreOpen)
            {
                // The deferred state event fires once, the first time assets are ready after
                // opening.
                if (_fireStateChangeEventWhileAssetsReady && AssetsReady)
                {
                    _fireStateChangeEventWhileAssetsReady = false;
                    FireStateChangeEvent();
                }

                if (BeforeCheckAutoPopupMainUI())
                {
                    return true;
                }

                // The automatic popup is tried only during the open window, never during preopen.
                if (IsOpen && CheckToAutoPopupMainUI())
                {
                    return true;
                }

                if (AfterCheckAutoPopupMainUI())
                {
                    return true;
                }
            }
        }
        return false;
    }

    protected void SetPreopenStatus(bool value)
    {
        // An unchanged value does nothing, so repeated refreshes fire no events.
        if (_isPreopen != value)
        {
            _isPreopen = value;
            RecordPreopenStatus();

            if (_isPreopen)
            {
                _fireStateChangeEventWhileAssetsReady = !AssetsReady;
            }

            // Before Init completes, entering preopen only records and broadcasts; Reset and the
            // hook run only for live transitions.
            if (_inited && _isPreopen)
            {
                Reset();
                // Reset clears the deferred flag, so it has to be recomputed after Reset.
                _fireStateChangeEventWhileAssetsReady = !AssetsReady;
                OnPromotionPreopen();
            }

            FireStateChangeEvent();
        }
    }

    /// <summary>
    /// 不会触发预开状态
    /// </summary>
    protected void SetOpenStatus(bool value)
    {
        if (_isOpen != value)
        {
            _isOpen = value;
            RecordOpenStatus();

            if(_isOpen)
            {
                _fireStateChangeEventWhileAssetsReady = !AssetsReady;
            }

            if (_inited)
            {
                if (_isOpen)
                {
                    Reset();
                    _fireStateChangeEventWhileAssetsReady = !AssetsReady;
                    // A local model gets the current UTC timestamp, which OpenTime returns when no
                    // controller exists.
                    PromotionLocalUserModelBase localModel = userModel as PromotionLocalUserModelBase;
                    if (localModel != null)
                    {
                        localModel.PromotionOpenTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
                    }
                    OnPromotionOpen();
                    SendPromotionOpenTrack();
                }
                else
                {
                    // Closing drops any pending auto popup.
                    _isNeedAutoShowPromotioinMainUI = false;
                    OnPromotionClose();
                }
            }
            FireStateChangeEvent();
        }
    }

    /// <summary>
    /// Sends every gift's iapId together with the keys from GetIAPKeys; nothing is sent when no
    /// gifts were resolved.
    /// </summary>
    private void SendPromotionOpenTrack()
    {
        if (AllGift != null && AllGift.Length > 0)
        {
            string[] iapIdList = new string[AllGift.Length];
            for (int i = 0; i < AllGift.Length; i++)
            {
                iapIdList[i] = AllGift[i].iapId;
            }
            Tracker.Instance.TrackPromotionStarted(iapIdList, GetIAPKeys());
        }
    }

    protected void RecordOpenStatus()
    {
        if (userModel != null)
        {
            userModel.IsPromotionOpened = _isOpen;
        }
    }

    protected void RecordPreopenStatus()
    {
        if (userModel != null)
        {
            userModel.IsPromotionPreopened = _isPreopen;
        }
    }
    #endregion

    #region 入口界面自动弹出
    private bool CheckToAutoPopupMainUI()
    {
        // Requires the open window (not preopen), a visible entry and an active main map scene.
        if (!IsPreOpen && CanShow && GameManager.Instance.IsActiveMainMapScene())
        {
            RefreshNeedAutoShowMainUI();
            if (_isNeedAutoShowPromotioinMainUI)
            {
                if (TryAutoShowPromotionMainUI())
                {
                    // Matching the two times makes the next popup wait until IsCrossDay sees
                    // another day boundary after LastRefreshTime.
                    userModel.LastAutoShowMainUITime = userModel.LastRefreshTime;
                    _isNeedAutoShowPromotioinMainUI = false;
                    return true;
                }
            }
        }
        return false;
    }
    #endregion

    #region ActivityManager event
    private void OnReceiveActivityPreOpenEvent(ActivityType type)
    {
        if (type == PromotionType)
        {
            // The preopen and open activity events only rebroadcast and call hooks; the flags
            // change on the next CheckOpen or BlockSceneCheck.
            FireStateChangeEvent();
            OnActivityPreopen();
        }
    }

    private void OnReceiveActivityOpenEvent(ActivityType type)
    {
        if (type == PromotionType)
        {
            FireStateChangeEvent();
            OnActivityOpen();
        }
    }

    private void OnReceiveActivityClosedEvent(ActivityType type)
    {
        if (type == PromotionType)
        {
            // The close event forces the promotion closed whatever time remains.
            SetOpenStatus(false);
            OnActivityClose();
        }
    }
    #endregion
    #region iap event

    /// <summary>
    /// Holds the keys already reported by TrackGotGiftBox; Reset clears it, so each opening tracks
    /// each gift once.
    /// </summary>
    private HashSet<string> _gotGiftTrackFlags = new HashSet<string>();
    private void OnReceivePurchaseResultEvent(PurchaseResult result)
    {
        // Only result code 0 goes on.
        if (result.code != 0)
        {
            return;
        }
        IGameIapItem gift = GetGiftByIapId(result.iapKey);
        if (gift != null)
        {
            if (userModel != null)
            {
                userModel.OnPurchasedGift(gift.iapKey);
            }

            if (!_gotGiftTrackFlags.Contains(gift.iapKey))
            {
                _gotGiftTrackFlags.Add(gift.iapKey);
                Tracker.Instance.TrackGotGiftBox(gift.iapKey, gift.iapId, Singleton<ActivityManager>.Instance.GetConfigID(PromotionType));
            }

            OnPurchasedGift(gift);

            // The model is marked completed first; SetOpenStatus(false) then fires a state event,
            // and the call below fires another in every matching case.
            if (_isOpen && CanClosePromotion())
            {
                if (userModel != null)
                {
                    userModel.SetCompleted();
                }
                SetOpenStatus(false);
            }

            FireStateChangeEvent();
        }
    }
    #endregion

    #region utility
    public IGameIapItem GetGiftByIapKey(string iapKey)
    {
        // A linear scan that returns null for an empty key or no match; reading AllGift may first
        // rebuild the gifts.
        if (AllGift != null && !string.IsNullOrEmpty(iapKey))
        {
            for (int i = 0; i < AllGift.Length; i++)
            {
                if (AllGift[i].iapKey == iapKey)
                {
                    return AllGift[i];
                }
            }
        }
        return null;
    }

    public IGameIapItem GetGiftByIapId(string iapId)
    {
        if (AllGift != null && !string.IsNullOrEmpty(iapId))
        {
            for (int i = 0; i < AllGift.Length; i++)
            {
                if (AllGift[i].iapId == iapId)
                {
                    return AllGift[i];
                }
            }
        }
        return null;
    }
    #endregion

    #region override block
    //轮询时检测状态的时机
    protected virtual bool IsCheckOpenPoint(PromotionCheckPoint checkPoint)
    {
        // By default, state is polled only at the MapScene checkpoint.
        return checkPoint == PromotionCheckPoint.MapScene;
    }

    protected virtual void InitUserModel()
    {
        // Only a local user model with a non-empty main key loads saved JSON from
        // PromotionManager's local data store; when no data is found, the model is left unchanged.
        if (userModel is PromotionLocalUserModelBase && !string.IsNullOrEmpty(userModel.GetMainKey()))
        {
            MTJSONObject data = Singleton<PromotionManager>.Instance.localDataModelManager.Data.Get(userModel.GetMainKey());
            if (data != null)
            {
                userModel.DeserializeFromJson(data);
            }
        }
    }

    protected virtual void OnInited()
    {
        
    }

    //刷新预开状态
    protected virtual void RefreshPreopenStatus()
    {
        // Any positive remaining time sets the flag, and 0 or -1 clears it.
        SetPreopenStatus(GetPreOpenLeftTime() > 0);
    }

    //刷新开启状态
    protected virtual void RefreshOpenStatus()
    {
        SetOpenStatus(GetCurrentGiftLeftTime() > 0);
    }

    //预告期剩余时间  -1表示不在预告期内
    public virtual int GetPreOpenLeftTime()
    {
        // Returns -1 unless both the controller and the model exist and the period is PreStarted;
        // the model's PreopenTimeLeft is cast to int.
        if (controller != null && userModel != null)
        {
            ActivityPeriod activityPeriod = controller.GetPeriod();
            if (activityPeriod == ActivityPeriod.PreStarted)
            {
                return (int)userModel.PreopenTimeLeft;
            }
        }
        return -1;
    }

    //当前内购剩余时间  -1表示不在活动开启期内
    public virtual int GetCurrentGiftLeftTime()
    {
        // Also returns -1 while AllGift is empty.
        if (controller != null && userModel != null && AllGift != null && AllGift.Length > 0)
        {
            ActivityPeriod activityPeriod = controller.GetPeriod();
            if (activityPeriod == ActivityPeriod.Started)
            {
                return (int)userModel.TimeLeft;
            }
        }
        return -1;
    }

    protected virtual void Reset()
    {
        // After Init, this runs on each transition into open or preopen.
        _gotGiftTrackFlags.Clear();
        _isNeedAutoShowPromotioinMainUI = false;
        _fireStateChangeEventWhileAssetsReady = false;
    }

    public virtual void OnUserModelReset()
    {
        // Both status changes broadcast first; Reset runs last.
        SetOpenStatus(false);
        SetPreopenStatus(false);
        Reset();
    }

    public virtual void OnArchivingChanged()
    {
        
    }

    protected virtual void RefreshNeedAutoShowMainUI()
    {
        // Once true, the flag stays set until a popup consumes it or it is cleared, so a later
        // call cannot cancel a pending popup.
        if (!_isNeedAutoShowPromotioinMainUI)
        {
            _isNeedAutoShowPromotioinMainUI = TimeManager.IsCrossDay(userModel.LastRefreshTime, userModel.LastAutoShowMainUITime);
        }
    }

    protected virtual bool TryAutoShowPromotionMainUI()
    {
        // Uses the "AutoPop" source and returns whether the panel was shown.
        return PopupPanelManager.Current.ShowPromotionUI(AllGift, MainUIType, "AutoPop");
    }
    
    //关闭内购的条件
    protected virtual bool CanClosePromotion()
    {
        // Expired time closes the promotion; otherwise it closes only when every gift key is in
        // PurchasedIAPKeys, and with no user model it closes. For example, gifts A and B with only
        // A bought give false, and buying B gives true.
        if (GetCurrentGiftLeftTime() <= 0)
        {
            return true;
        }

        bool result = true;
        if (userModel != null)
        {
            if (AllGift != null && AllGift.Length > 0)
            {
                for (int i = 0; i < AllGift.Length; i++)
                {
                    if (!userModel.PurchasedIAPKeys.Contains(AllGift[i].iapKey))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
        else
        {
            return true;
        }
    }

    protected virtual void OnPromotionPreopen()
    {
        
    }

    protected virtual void OnPromotionOpen()
    {

    }

    protected virtual void OnPromotionClose()
    {

    }

    //是否能检测自动弹出活动主界面
    protected virtual bool BeforeCheckAutoPopupMainUI()
    {
        // Return true to claim the scene check before the automatic popup is tried.
        return false;
    }

    //是否能检测自动弹出活动主界面
    protected virtual bool AfterCheckAutoPopupMainUI()
    {
        // Return true to claim the scene check after the automatic popup did not show.
        return false;
    }

    //购买内购后
    protected virtual void OnPurchasedGift(IGameIapItem gift)
    {
        
    }

    protected virtual void OnActivityPreopen()
    {
        
    }

    protected virtual void OnActivityOpen()
    {
        
    }

    protected virtual void OnActivityClose()
    {
        
    }
    #endregion
}
