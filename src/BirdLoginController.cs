/*
 * Keeps one persistent controller that tracks a purchased gift's day count and remaining time on
 * the current user's BirdLoginUserModel. While purchaseGift is set, Update moves lastRefreshTime
 * forward and takes time off timeLeft once per whole elapsed second. Execute runs once per entry
 * into the active main map, gated by _sceneCheckMark: it adds any passed days to openDay, caps
 * timeLeft by elapsed real time and raises the change events. Entering the map clears the mark
 * again. GetAssetState checks the gift's bundle and starts downloading it if incomplete, and
 * CanShowEntry combines that check with the purchase and fifth-claim flags.
 */
using UnityEngine;
using System;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.UI;

public class BirdLoginController : MonoBehaviour, IOrderAction
{
    /// <summary>
    /// Upper bound the popup applies to openDay before tracking; with an openDay of 7, it reports
    /// day 5.
    /// </summary>
    public const int BIRD_LOGIN_MAXDAY_COUNT = 5;
    public const string EVENT_STATE_CHANGED = "BirdLoginController.StateChanged";
    public const string EVENT_DAYCOUNT_CHANGED = "BirdLoginController.DayCountChanged";

    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ExplainPopup.prefab";
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon2.prefab";
    public const string EVENT_ASSET_DOWNLOAD_COMPLETE = "BirdLoginController.AssetDownLoadComplete";

    /// <summary>
    /// Assigned only by the Instance getter, which creates the GameObject on first access.
    /// </summary>
    private static BirdLoginController _instance = null;
    /// <summary>
    /// True once Execute has done its catch-up for the current map visit; OnFinishedEnterMapScene
    /// clears it so the next visit repeats it once.
    /// </summary>
    private bool _sceneCheckMark = false;
    /// <summary>
    /// Holds unscaled frame time until a whole second has built up; the fraction carries over, so
    /// 0.6 plus 0.7 gives 1 applied second and keeps 0.3.
    /// </summary>
    private float _deltaBuff = 0;

    public static BirdLoginController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("BirdLoginController");
                // Keeps the controller and its event registrations alive across scene loads.
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<BirdLoginController>();
            }
            return _instance;
        }
    }

    public BirdLoginUserModel GetUserModel()
    {
        // Looked up on every call, so all writes go to whatever model the current user holds.
        return GameManager.Instance.User.GetDataModel<BirdLoginUserModel>();
    }

    public bool Execute()
    {
        if (GetUserModel().purchaseGift)
        {
            if (_sceneCheckMark == false && GameManager.Instance.IsActiveMainMapScene())
            {
                int dayOff;
                long Timestamp = TimeUtil.GetUTCTimestamp(true);
                // dayOff comes back from IsCrossDay and is added to openDay, and the reference
                // time moves to now. With openDay 2 and dayOff 1, openDay becomes 3.
                if (TimeManager.IsCrossDay(Timestamp, GetUserModel().openDayRefreshTime, TimeManager.HourOfCossDay, out dayOff, false))
                {
                    GetUserModel().openDay += dayOff;
                    GetUserModel().openDayRefreshTime = Timestamp;
                    EventManager.ExecuteEvent(EVENT_DAYCOUNT_CHANGED);
                }
                // Max stops lastRefreshTime from moving back if Update has already pushed it past
                // the current clock.
                GetUserModel().lastRefreshTime = Math.Max(GetUserModel().lastRefreshTime, Timestamp);
                // Min only lets timeLeft shrink, down to duration minus the time elapsed since
                // firstRecordTime. With duration 432000, firstRecordTime 1000 and lastRefreshTime
                // 87400, the cap is 345600, so a timeLeft of 350000 drops to 345600.
                GetUserModel().timeLeft = Math.Min(GetUserModel().timeLeft, GetUserModel().duration - (GetUserModel().lastRefreshTime - GetUserModel().firstRecordTime));
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
                _sceneCheckMark = true;
            }
        }
        // Returns false on every path, whether or not the catch-up ran.
        return false;
    }

    public int GetAssetState()
    {
        if (GetUserModel().purchaseGift)
        {
            // The bundle counts as ready only when nothing in it is reported missing.
            bool assetComplete = AssetBundleManager.Instance.HasMissingAssets(true, "valentinesale.ab") == false;
            if (assetComplete)
            {
                return BirdEntryAssetState.COMPLETEDREADY;
            }

            // Unregistering before registering keeps repeated calls, made through CanShowEntry
            // each time, from stacking duplicate handlers.
            EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
            EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
            AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, "valentinesale.ab");
            AssetBundleManager.Instance.DownloadMissingAssets(true, "valentinesale.ab");
            // Returns at once; the finish is reported later through OnResDownloadComplete.
            return BirdEntryAssetState.DOWNLOADING;
        }
        return BirdEntryAssetState.PUCHASEFAIL;
    }

    /// <summary>
    /// Goes through GetAssetState, so asking whether the entry can show may also start the bundle
    /// download.
    /// </summary>
    public bool CanShowEntry()
    {
        if (GetUserModel().purchaseGift && GetUserModel().fifthGet == false)
        {
            if (GetAssetState() == BirdEntryAssetState.COMPLETEDREADY)
            {
                return true;
            }
        }
        return false;
    }

    #region 生命周期

    private void Start()
    {
        _deltaBuff = 0;
        EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnFinishedEnterMapScene);

        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneComplete);
    }

    private void Update()
    {
        // Example of one pass with a whole second built up: lastRefreshTime 100 becomes 101. If
        // the clock reads 105, the tick of 4 brings it to 105, and timeLeft 50 falls by 1 and then
        // by 4 to 45.
        if (GetUserModel().purchaseGift)
        {
            _deltaBuff += Time.unscaledDeltaTime;
            if (_deltaBuff < 1)
            {
                return;
            }
            int deltaTime = (int)(_deltaBuff);
            _deltaBuff = _deltaBuff - deltaTime;

            GetUserModel().lastRefreshTime += deltaTime;

            long UTCTimestamp = TimeUtil.GetUTCTimestamp(true);
            long tick = UTCTimestamp - GetUserModel().lastRefreshTime;
            // tick is zero or negative when lastRefreshTime is already level with or ahead of the
            // clock, and then nothing extra is applied.
            if (tick >= 1)
            {
                GetUserModel().lastRefreshTime += tick;
            }

            if (GetUserModel().timeLeft > 0)
            {
                GetUserModel().timeLeft -= deltaTime;
                if (tick >= 1)
                {
                    GetUserModel().timeLeft -= tick;
                }
                if (GetUserModel().timeLeft <= 0)
                {
                    // Clamped so timeLeft never stays below zero.
                    GetUserModel().timeLeft = 0;
                }
            }
        }
    }

    #endregion 生命周期

    #region IOrderActionInterface

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ValentineBird;
    }

    #endregion IOrderActionInterface

    #region Event

    private void OnFinishedEnterMapScene(bool changeScene)
    {
        // Lets the next Execute call repeat the day and time catch-up for this map entry.
        _sceneCheckMark = false;
    }

    private void OnCutsceneComplete(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        // A match on any configured begin, bird1 or end cutscene path triggers a state refresh.
        if (GetIsBirdLoginCutscene(cutscene.path) != -1)
        {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    /// <summary>
    /// Returns 1, 2 or 5 for the begin, bird1 and end groups of House, Island and Downtown paths,
    /// and -1 when no configured path matches.
    /// </summary>
    private int GetIsBirdLoginCutscene(string cutscenePathValue)
    {
        int type = -1;
        if (cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.beginCutscene_House) ||
            cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.beginCutscene_Island) ||
            cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.beginCutscene_Downtown))
        {
            type = 1;
        }
        else if (cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.bird1Cutscene_House) ||
            cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Island) ||
            cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Downtown))
        {
            type = 2;
        }
        else if (cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.endCutscene_House) ||
            cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.endCutscene_Island) ||
            cutscenePathValue.Equals(ValentineSaleConfig.Instance.staticItem.endCutscene_Downtown))
        {
            type = 5;
        }
        return type;
    }

    private void OnResDownloadComplete(AssetInfo assetInfo)
    {
        // The event fires per asset, so this waits until the whole bundle has nothing missing.
        bool assetComplete = AssetBundleManager.Instance.HasMissingAssets(true, "valentinesale.ab") == false;
        if (assetComplete)
        {
            // While the gift is purchased it announces completion and stays subscribed; otherwise
            // it drops the handler.
            if (Instance.GetUserModel().purchaseGift)
            {
                EventManager.ExecuteEvent(EVENT_ASSET_DOWNLOAD_COMPLETE);
            }
            else
            {
                EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
            }
        }
    }

    #endregion Event
}
