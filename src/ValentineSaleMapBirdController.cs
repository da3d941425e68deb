/*
 * Drives the bird placed on the map for the Valentine daily login reward. PlayCutscene picks the
 * start cutscene for the given day and the current map. When the finish event reports that same
 * cutscene, the day's rewards are granted, logged and shown in a gift view, with PlayEndScene
 * passed as its callback. On day 5 PlayEndScene plays the end cutscene, and when that finishes the
 * bird is hidden. Update refreshes the login countdown about once per second and deals with its
 * expiry, and the static Instance points to the most recently woken bird until OnDestroy clears
 * it.
 */
using QuabeRex;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ValentineSaleMapBirdController : ActivityMapBaseController
{
    public const string MissingMaxAwardMailId = "Localmail_Promotion_Valentine";

    /// <summary>
    /// Set by Update when the countdown ends before the fifth reward is claimed. In that case the
    /// bird stays active.
    /// </summary>
    public bool needGotFifthAward = false;

    [SerializeField]
    private Text _timeColdDown;

    /// <summary>
    /// Once true, Update does nothing more. It is set when the countdown has run out and the map is
    /// not paused.
    /// </summary>
    private bool _showHide = false;
    private const string AwardGiftBoxPath = "Assets/Art/AbResources/Activity/ValentineSale/ValentineGift.prefab";
    /// <summary>
    /// -1 means no day has started, so OnCutsceneFinishedCB ignores finish events until
    /// PlayCutscene sets a day.
    /// </summary>
    private int currentDay = -1;
    /// <summary>
    /// Finish events are matched by cutscene name, so the start and end cutscene names are kept
    /// here.
    /// </summary>
    private string currentCutSceneName;
    private string endCutsceneName;
    /// <summary>
    /// Starts at 1 so the first Update refreshes the text at once instead of after a second.
    /// </summary>
    private float _lastTime = 1f;
    private ValentineBirdLoginRewardItem _awardItem;

    public static ValentineSaleMapBirdController Instance
    {
        get
        {
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Every new instance replaces the static reference.
        _instance = this;
        // Subscribed for the object's whole life; OnDestroy removes the same handler.
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinishedCB);
    }

    void OnPointerClick(GameObject obj)
    {
        if (CanClick())
        {
        }
    }


    bool CanClick()
    {
        return !MapManager.Current.IsPause();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _instance = null;
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinishedCB);
    }

    private void OnCutsceneFinishedCB(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        if (currentDay < 0 || cutscene == null)
        {
            return;
        }
        // The end cutscene finishing hides the bird and ends the flow. This is checked before the
        // start-cutscene match.
        if (!string.IsNullOrEmpty(endCutsceneName) && cutscene.name == endCutsceneName)
        {
            this.gameObject.SetActive(false);
            return;
        }
        // Any other cutscene finishing is ignored.
        if (string.IsNullOrEmpty(currentCutSceneName) || cutscene.name != currentCutSceneName)
        {
            return;
        }
        // If this day's reward has already been taken, granting is skipped and the end scene plays
        // at once.
        if (BirdLoginController.Instance.GetUserModel().HasRewardGot(currentDay))
        {
            PlayEndScene();
            return;
        }
        // The count of rewards already claimed plus one, so with 2 claimed it is 3.
        int NumDay = BirdLoginController.Instance.GetUserModel().HasGotNum() + 1;
        int leftTime = (int)BirdLoginController.Instance.GetUserModel().timeLeft;
        Tracker.Instance.TrackGotLovegift(currentDay.ToString(), NumDay.ToString(), currentDay.ToString(), leftTime.ToString());
        // Day 5 also logs the gift as closed with "0", and day 1 logs it as opened; other days log
        // only the claim.
        if (currentDay == 5)
        {
            Tracker.Instance.TrackCloseLovegift("0", leftTime.ToString());
        }
        else if (currentDay == 1)
        {
            Tracker.Instance.TrackOpenLovegift();
        }

        PropertyViewDelayInfo<int> gold = null;
        PropertyViewDelayInfo<EnergyStruct> energy = null;
        PropertyViewDelayInfo<int> star = null;
        // Marks the day as claimed before granting, so a repeated finish event for this cutscene
        // goes to the HasRewardGot branch.
        BirdLoginController.Instance.GetUserModel().SetAwardGet(currentDay);
        for (int i = 0; i < _awardItem.rewards.Count; ++i)
        {
            SystemAwardItem award = _awardItem.rewards[i];
            GameManager.Instance.User.GetAward(award, TrackGotSource.ValentineDailyBird);
            if (award.type == SysteItemType.Diamond)
            {
                // Registers the added amount on the property view with float.MaxValue as its delay
                // and keeps the handle for the gift view. If both Energy and UnlimitEnergy appear,
                // the later one replaces the energy handle.
                gold = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, award.num, false, false);
            }
            else if (award.type == SysteItemType.Energy)
            {
                energy = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(award.num, 0), false, false);
            }
            else if (award.type == SysteItemType.UnlimitEnergy)
            {
                energy = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, award.num), false, false);
            }
        }
        // The gift view receives the rewards, the gift box prefab, the delay handles and
        // PlayEndScene as its callback.
        OpenGiftView.Data data = new OpenGiftView.Data(_awardItem.rewards, AwardGiftBoxPath, gold, energy, star, string.Empty, true
            , "Lovegift_Title", string.Empty, string.Empty, PlayEndScene);
        PopupPanelManager.Current.ShowOpenGiftView(data);
    }

    public void PlayCutscene(int day)
    {
        currentDay = day;
        // The day and its reward entry are stored first, so a failed cutscene lookup below still
        // leaves currentDay set.
        _awardItem = ValentineSaleConfig.Instance.GetRewardsItemByDayCount(currentDay);
        string cutscenPath = GetStartCutscenePath(currentDay, GameManager.Instance.User.CurrentMap);
        // An unsupported map or an empty config entry gives a null or empty path; this is logged
        // and nothing plays.
        if (string.IsNullOrEmpty(cutscenPath))
        {
            MTDebug.LogError(string.Format("[ValentineSaleMapBirdController]当前场景{0},第{1}天的剧情未空", GameManager.Instance.User.CurrentMap, currentDay));
            return;
        }
        var cutscene = CutsceneManager.Current.Play(cutscenPath, CutsceneStartType.Event, true);
        if (cutscene == null)
        {
            MTDebug.LogError(string.Format("[ValentineSaleMapBirdController]剧情播放失败，当前场景{0},第{1}天的剧情找不到", GameManager.Instance.User.CurrentMap, currentDay));
            return;
        }
        // Kept by name because OnCutsceneFinishedCB matches finish events on cutscene.name.
        currentCutSceneName = cutscene.name;
    }

    /// <summary>
    /// Day 1 uses the map's begin cutscene and every other day its bird1 cutscene. Maps other than
    /// House, Island and Downtown return null.
    /// </summary>
    private string GetStartCutscenePath(int day, MapType mapType)
    {
        if (mapType == MapType.House)
        {
            if (day == 1)
            {
                return ValentineSaleConfig.Instance.staticItem.beginCutscene_House;
            }
            else
            {
                return ValentineSaleConfig.Instance.staticItem.bird1Cutscene_House;
            }
        }
        if (mapType == MapType.Island)
        {
            if (day == 1)
            {
                return ValentineSaleConfig.Instance.staticItem.beginCutscene_Island;
            }
            else
            {
                return ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Island;
            }
        }
        if (mapType == MapType.Downtown)
        {
            if (day == 1)
            {
                return ValentineSaleConfig.Instance.staticItem.beginCutscene_Downtown;
            }
            else
            {
                return ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Downtown;
            }
        }
        return null;
    }

    void PlayEndScene()
    {
        if (currentDay < -1)
        {
            MTDebug.LogError("[ValentineSaleMapBirdController] 当前天数无效！");
            return;
        }
        MapType mapType = GameManager.Instance.User.CurrentMap;
        string beginScene = string.Empty;
        // Day 5 picks the map's end cutscene and other days its bird2 cutscene. Any other map
        // leaves the name empty, which is logged below.
        if (mapType == MapType.House)
        {
            if (currentDay == 5)
            {
                beginScene = ValentineSaleConfig.Instance.staticItem.endCutscene_House;
            }
            else
            {
                beginScene = ValentineSaleConfig.Instance.staticItem.bird2Cutscene_House;
            }
        }
        else if (mapType == MapType.Island)
        {
            if (currentDay == 5)
            {
                beginScene = ValentineSaleConfig.Instance.staticItem.endCutscene_Island;
            }
            else
            {
                beginScene = ValentineSaleConfig.Instance.staticItem.bird2Cutscene_Island;
            }
        }
        else if (mapType == MapType.Downtown)
        {
            if (currentDay == 5)
            {
                beginScene = ValentineSaleConfig.Instance.staticItem.endCutscene_Downtown;
            }
            else
            {
                beginScene = ValentineSaleConfig.Instance.staticItem.bird2Cutscene_Downtown;
            }
        }

        if (string.IsNullOrEmpty(beginScene))
        {
            MTDebug.LogError(string.Format("[ValentineSaleMapBirdController]剧情End播放失败，当前场景{0},第{1}天的剧情找不到", GameManager.Instance.User.CurrentMap, currentDay));
            return;
        }
        var cutscene = CutsceneManager.Current.Play(beginScene, CutsceneStartType.Event, true);
        // Only the day-5 cutscene name is stored, so only that cutscene finishing hides the bird.
        if (currentDay == 5 && cutscene != null)
        {
            endCutsceneName = cutscene.name;
        }
    }

    void OnClick()
    {
        // Opens the login panel from the cage only until the fifth reward has been claimed.
        if (!BirdLoginController.Instance.GetUserModel().fifthGet && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowBirdLoginMainUI(ValentineLoveGiftPanelSource.BirdCage, "No");
        }
    }

    private void Update()
    {
        if (_showHide)
        {
            return;
        }

        // Adds up frame time so the text refreshes about once per second: at 0.016 s per frame,
        // that is about 63 frames between refreshes.
        _lastTime += Time.deltaTime;
        if (_lastTime >= 1f)
        {
            int leftTime = (int)BirdLoginController.Instance.GetUserModel().timeLeft;
            if (leftTime <= 0)
            {
              // While the map is paused, the countdown shows zero and the method returns without
              // resetting _lastTime, so this check runs every frame until the pause ends.
              if (MapManager.Current != null && MapManager.Current.IsPause())
                {
                    _timeColdDown.text = UserInfo.FormatUnlimitedTime(0);
                    return;
                }
                // Stops further updates. The bird is hidden only if the fifth reward has already
                // been claimed.
                _showHide = true;
                if (!BirdLoginController.Instance.GetUserModel().fifthGet)
                {
                    // 未领取时是不能删除月亮鸟的
                    needGotFifthAward = true;
                }
                else
                {
                    this.gameObject.SetActive(false);
                }
            }
            // A negative remaining time is shown as 0.
            leftTime = Mathf.Max(leftTime, 0);
            _timeColdDown.text = UserInfo.FormatUnlimitedTime(leftTime);
            _lastTime = 0;
        }
    }

    public static void CreatePrefab()
    {
        // Nothing is created on activity maps. The path and name formats take the current map's
        // name as their argument.
        if (!GameManager.Instance.IsActivityMap())
        {
            string path = String.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.ValentineSale), GameManager.Instance.User.CurrentMap.ToString());
            string name = String.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.ValentineSale), GameManager.Instance.User.CurrentMap.ToString());
            GameObject go = AssetBundleManager.Instance.LoadAsset<GameObject>(path);
            if (go != null)
            {
                GameObject real = GameObject.Instantiate<GameObject>(go);
                real.name = name;
                // Without a current MapManager the copy is still created but is not passed to
                // LoadDataOfGameObject.
                if (MapManager.Current != null)
                {
                    MapManager.Current.LoadDataOfGameObject(real, true);
                }
            }
        }
    }

    /// <summary>
    /// Backing field for Instance, set in Awake and cleared in OnDestroy.
    /// </summary>
    static ValentineSaleMapBirdController _instance = null;
}
