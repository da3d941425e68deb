/*
 * Drives a level's start box as its show and hide effects run. On show it picks the title, adds at
 * most one seasonal activity panel, a strip of activity entries, a daily-win sticker and the
 * ad-button layout. On hide it runs their exit effects and then destroys the entries and sticker.
 * Activity panels are created once per box and refreshed on each later show, and the main-or-bonus
 * check keeps most of these out of other level kinds. ActivityObjsConfig swaps plain objects for
 * activity variants when the snowball event is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelStart : LevelStartBase
{
    #region Unity Serialize Field
    public UITextLanguage bonusLevelTitle;

    public Transform DailyWinHolder;

    [Tooltip("活动入口容器，只有主线关展示支线关不展示；如果没有为空，不显示入口")]
    [SerializeField]
    private RectTransform _activityEntriesHolder;

    [Tooltip("广告入口按钮")]
    [SerializeField]
    private AdsButtonStartBox _adsButton;
    #endregion Unity Serialize Field

    #region Private Properties
    // 当前推出Ui
    private ChristmasStartBoxUI _christmasUI;
    /// <summary>
    /// Not referenced by the code shown here.
    /// </summary>
    private const string CHRISTMAS_UI_NAME = "christmasLoginUI";
    private GameObject _dailyWinObj;

    /// <summary>
    /// Entries created for this show, destroyed again in OnHideEffectDone.
    /// </summary>
    private LevelActivityEntriesManager _entries;

    private SnowBallStartBoxUI _snowBallUI;
    [SerializeField]
    private ActivityObjsConfig _snowBallObjsConfig;

    private AnimalBallStartBoxUI _animalBallUI;

    #endregion Private Properties

    #region Cycle Hooks
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        LevelStatus levelStatus = QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid);
        // A beach branch level shows the player's win count plus one, a bonus level shows the
        // bonus title, and any other level shows the highest level reached plus one; for example,
        // a max level of 41 shows 42.
        if (levelStatus.IsBeachActivityLevel())
        {
            ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.BranchLevelEvent);
            // Without a controller or user model the titles are left as they were.
            if (controller != null && controller.GetUserModel() != null)
            {
                BeachActivityUserModel us = controller.GetUserModel() as BeachActivityUserModel;
                bonusLevelTitle.gameObject.SetActive(false);
                levelTitle.gameObject.SetActive(true);
                levelTitle._arg = (us.winCount + 1).ToString();
                levelTitle.Refresh();
            }
        }
        else if (BonusDataManager.Instance.isBonus)
        {
            bonusLevelTitle.gameObject.SetActive(true);
            levelTitle.gameObject.SetActive(false);
        }
        else
        {
            bonusLevelTitle.gameObject.SetActive(false);
            levelTitle.gameObject.SetActive(true);
            levelTitle._arg = (QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel + 1).ToString();
            levelTitle.Refresh();
        }

        // 活动UI的初始化
        InitActivityLeftUI();


        // Only main or bonus levels get the entries, and only when a holder is assigned.
        if (_activityEntriesHolder != null &&
            levelStatus.IsMainOrBonusLevel())
        {
            //次根据配置文件 实例化预制体
            GameObject entries = AssetUtility.InstantiatePrefab("LevelActivityEntry/LevelActivityEntries");
            // Because the parent is set without resetting world values, scale, position and
            // rotation are reset next so the entries sit at the holder's origin.
            entries.transform.SetParent(_activityEntriesHolder);
            entries.transform.localScale = Vector3.one;
            entries.transform.localPosition = Vector3.zero;
            entries.transform.localRotation = Quaternion.identity;
            _entries = entries.GetComponent<LevelActivityEntriesManager>();
            _entries.Init(0.3f, LevelActivityEntriesManager.ShowPosition.StartBox, this);
        }



        DailyWinActivityController dailyWinActivityController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<DailyWinActivityController>(ActivityType.DailyWinEvent);
        if (dailyWinActivityController != null
            && dailyWinActivityController.GetPeriod() == ActivityPeriod.Started
            && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid).IsMainOrBonusLevel()
            && dailyWinActivityController.IsResReady
            && dailyWinActivityController.GetStatus() == ActivityStatus.Normal)
        {
            // Takes the later of the stored refresh time and the current UTC time.
            long timestamp = System.Math.Max((long) ((DailyWinActivityUserModel) dailyWinActivityController.GetUserModel()).lastRefreshTime, (long) QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true));
            // When a day boundary at TimeManager.HourOfCossDay lies between that time and the last
            // paper refresh, the daily pass count is reset to 0 and the paper time moved forward.
            if (TimeManager.IsCrossDay(timestamp, ((DailyWinActivityUserModel) dailyWinActivityController.GetUserModel()).lastRefreshPaperTime, TimeManager.HourOfCossDay))
            {
                ((DailyWinActivityUserModel) dailyWinActivityController.GetUserModel()).alreadyPassLevelNum = 0;
                ((DailyWinActivityUserModel) dailyWinActivityController.GetUserModel()).lastRefreshPaperTime = timestamp;
            }
            // The sticker shows only while fewer levels than maxLevelCount have been passed today,
            // and is destroyed otherwise.
            if (((DailyWinActivityUserModel) dailyWinActivityController.GetUserModel()).alreadyPassLevelNum < DailyWinActivityConfig.Instance.staticItem.maxLevelCount)
            {
                // Created once and reused on later shows of the same box.
                if (_dailyWinObj == null)
                {
                    _dailyWinObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyWin/DailyWin_Paster.prefab");
                    _dailyWinObj.transform.SetParent(DailyWinHolder, false);
                    _dailyWinObj.transform.GetComponent<RectTransform>().localScale = Vector3.one;
                    _dailyWinObj.transform.localRotation = Quaternion.identity;
                }
                _dailyWinObj.GetComponent<DailyWinLevelStart>().Init(this);
                // With mix time 0, "in" starts without blending from the previous animation before
                // "still" loops.
                _dailyWinObj.transform.Find("Paster").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Data.DefaultMix = 0;
                SpineUtil.PlayAnim(_dailyWinObj.transform.Find("Paster").GetComponent<Spine.Unity.SkeletonGraphic>(), "in");
                SpineUtil.AddAnim(_dailyWinObj.transform.Find("Paster").GetComponent<Spine.Unity.SkeletonGraphic>(), "still", true);
                Tracker.Instance.TrackDailyWinLevelStartIcon("0", DailyWinActivityConfig.Instance.staticItem.levelWinGet.ToString());
            }
            else
            {
                if (_dailyWinObj != null)
                {
                    Destroy(_dailyWinObj.gameObject);
                }
            }
        }
        else
        {
            if (_dailyWinObj != null)
            {
                Destroy(_dailyWinObj.gameObject);
            }
        }


        //广告
        RefreshAdsButtonsStatus();
    }

    /// <summary>
    /// The play and retry buttons get the same layout flag: true when the ad button ended up
    /// active, false otherwise or when there is none.
    /// </summary>
    private void RefreshAdsButtonsStatus()
    {
        if (_adsButton != null)
            _adsButton.CheckVisibleAndSetActive(true);

        if (_adsButton != null && _adsButton.gameObject.activeSelf)
        {
            var itrans = buttonPlay.GetComponent<StartBoxButtonTransSwitch>();
            if (itrans != null)
            {
                itrans.UpdateInfo(true);
            }

            itrans = buttonRetry.GetComponent<StartBoxButtonTransSwitch>();
            if (itrans != null)
            {
                itrans.UpdateInfo(true);
            }
        }
        else
        {
            var itrans = buttonPlay.GetComponent<StartBoxButtonTransSwitch>();
            if (itrans != null)
            {
                itrans.UpdateInfo(false);
            }

            itrans = buttonRetry.GetComponent<StartBoxButtonTransSwitch>();
            if (itrans != null)
            {
                itrans.UpdateInfo(false);
            }
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (_entries != null && _entries.gameObject.activeSelf)
        {
            // The entries strip is told only if it is still active.
            _entries.OnBoxShowEffectDown();
        }
    }

    /// <summary>
    /// Walks activity controllers in the manager's order and stops at the first whose init leaves a
    /// panel, so later activities in the list get none on this show.
    /// </summary>
    private void InitActivityLeftUI()
    {
        List<ActivityController> controllers = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (controllers == null || controllers.Count == 0)
        {
            return;
        }
        // 初始化控制器
        foreach (ActivityController controller in controllers)
        {
            if (controller == null)
            {
                continue;
            }

            switch (controller.GetActivityType())
            {
                case ActivityType.ChristmasLogin:
                    if (InitChristmasLogin())
                    {
                        return;
                    }
                    break;
                case ActivityType.SnowballEvent:
                    if (InitDailyEventBall())
                        return;
                    break;
                case ActivityType.AnimalballEvent:
                    if (InitAnimalBall())
                    {
                        return;
                    }
                    break;
                default: break;
            }
        }
    }

    private bool InitChristmasLogin()
    {
        // Stays -1 when the activity is closed, and an existing panel is still refreshed with that
        // value.
        int day = -1;
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ChristmasLogin);
        // 活动开启并读取到用户数据
        if (controller != null
                && controller.GetPeriod() == ActivityPeriod.Started
                && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid).IsMainOrBonusLevel()      // 支线关不显示
                && controller.IsResReady
                && controller.GetStatus() == ActivityStatus.Normal)
        {
            ChristmasLoginActivityController christmasLoginController = controller as ChristmasLoginActivityController;
            if (christmasLoginController != null)
            {
                day = christmasLoginController.GetAwardDay();
            }
            // 达到展示要求
            if (day > 0 && _christmasUI == null)
            {
                GameObject go = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/ChristmasLogin/CharstmasStartBox.prefab");
                if (go != null)
                {
                    go.transform.SetParent(this.transform, false);
                    go.transform.localScale = Vector3.one;
                    go.transform.localRotation = Quaternion.identity;
                    _christmasUI = go.GetComponent<ChristmasStartBoxUI>();
                }

            }
        }

        if (_christmasUI != null)
        {
            _christmasUI.Refresh(day);
        }
        // True whenever a panel exists, including one created on an earlier show.
        return _christmasUI != null;
    }

    private bool InitDailyEventBall()
    {
        int level = -1;
        SnowBallActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
        // Passed to the snowball object swap even when the panel is not created.
        bool isOpen = false;
        if (controller != null
                && controller.GetPeriod() == ActivityPeriod.Started
                && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid).IsMainOrBonusLevel()
                && controller.IsResReady
                && controller.GetStatus() == ActivityStatus.Normal)
        {
            isOpen = true;
            level = controller.GetSnowLevel(false);
            // Unlike the Christmas panel, level 0 is enough to create it.
            if (level >= 0 && _snowBallUI == null)
            {
                GameObject go = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_StartBox.prefab");
                if (go != null)
                {
                    go.transform.SetParent(this.transform, false);
                    go.transform.localScale = Vector3.one;
                    go.transform.localRotation = Quaternion.identity;
                    _snowBallUI = go.GetComponent<SnowBallStartBoxUI>();
                }
            }
        }
        if (_snowBallUI != null)
        {
            _snowBallUI.Refresh(level);
        }
        if (_snowBallObjsConfig != null)
        {
            _snowBallObjsConfig.Update(isOpen);
        }
        return _snowBallUI != null;
    }

    private bool InitAnimalBall()
    {
        int level = -1;
        AnimalBallActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
        if (controller != null
                && controller.GetPeriod() == ActivityPeriod.Started
                && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid).IsMainOrBonusLevel()
                && controller.IsResReady
                && controller.GetStatus() == ActivityStatus.Normal)
        {            
            // Same gating as the snowball panel, but with no object swap.
            level = controller.GetBallLevel(false);
            if (level >= 0 && _animalBallUI == null)
            {
                GameObject go = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/AnimalBallEvent/AnimalBall_StartBox.prefab");
                if (go != null)
                {
                    go.transform.SetParent(this.transform, false);
                    go.transform.localScale = Vector3.one;
                    go.transform.localRotation = Quaternion.identity;
                    _animalBallUI = go.GetComponent<AnimalBallStartBoxUI>();
                }
            }
        }
        if (_animalBallUI != null)
        {
            _animalBallUI.Refresh(level);
        }
        return _animalBallUI != null;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        // Christmas plays its hide animation only while active, and snowball and animal ball
        // always fade.
        if (_christmasUI != null
            && _christmasUI.gameObject != null
            && _christmasUI.gameObject.activeSelf)
        {
            _christmasUI.ShowHideAnim();
        }
        if (_snowBallUI != null)
        {
            _snowBallUI.FadeAway();
        }
        if (_animalBallUI != null)
        {
            _animalBallUI.FadeAway();
        }

        if (_entries != null && _entries.gameObject.activeSelf)
        {
            _entries.Hide();
        }
    }

    protected override void OnHideEffectDone()
    {
        // The entries are destroyed whether or not they were shown.
        base.OnHideEffectDone();
        if (_entries != null)
        {
            Destroy(_entries.gameObject);
        }
        if (_dailyWinObj != null)
        {
            // Mix time 0 lets "out" start at once before the sticker is destroyed.
            _dailyWinObj.transform.Find("Paster").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Data.DefaultMix = 0;
            SpineUtil.PlayAnim(_dailyWinObj.transform.Find("Paster").GetComponent<Spine.Unity.SkeletonGraphic>(), "out");
            Destroy(_dailyWinObj.gameObject);
        }
    }
    #endregion

    #region Public Methods: Starter API
    public override System.Type GetStartBoxType()
    {
        return typeof(LevelStart);
    }
    #endregion

    /// <summary>
    /// Runs the base setup before handing this box to the ad button.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // _adsButton is optional, as in its other uses.
        if (_adsButton != null)
            _adsButton.levelStart = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }


    #region class ActivityObjsConfig
    /// <summary>
    /// A list of object pairs switched together by one activity flag.
    /// </summary>
    [System.Serializable]
    public class ActivityObjsConfig
    {
        public List<ActivityObjsConfigItem> items = new List<ActivityObjsConfigItem>();

        public void Update(bool showActivity)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }
            foreach (ActivityObjsConfigItem item in items)
            {
                item.Update(showActivity);
            }
        }
    }

    [System.Serializable]
    public class ActivityObjsConfigItem
    {
        public string activityObjPath;
        public RectTransform activityObjParent;
        public GameObject normalObj;
        public GameObject activityObj;

        /// <summary>
        /// When the activity shows and no object exists yet, one is created from activityObjPath,
        /// and it is re-parented only if a parent is set. The plain and activity objects are then
        /// set to opposite active states.
        /// </summary>
        public void Update(bool showActivity)
        {
            if (showActivity && activityObj == null && !string.IsNullOrEmpty(activityObjPath))
            {
                GameObject instance = AssetUtility.InstantiatePrefab(activityObjPath);
                activityObj = instance;
                if (activityObj != null && activityObjParent != null)
                {
                    activityObj.transform.SetParent(activityObjParent);
                    activityObj.transform.localScale = Vector3.one;
                    activityObj.transform.localRotation = Quaternion.identity;
                    activityObj.transform.localScale = Vector3.one;
                    activityObj.transform.localPosition = Vector3.zero;
                }
            }
            if (normalObj != null)
            {
                normalObj.SetActive(!showActivity);
            }
            if (activityObj != null)
            {
                activityObj.SetActive(showActivity);
            }
        }
    }
    #endregion

    static public LevelStart Current
    {
        get
        {
            return null;
        }
    }
}
