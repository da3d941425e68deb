/*
 * Runs the ice-cream truck event: qualifying level wins add food to a persistent user model,
 * milestone counts grant and track awards, and the truck on the main map is created, shown,
 * refreshed or destroyed to match the activity period. AddFood sets flags that the next
 * UpdateMapItemsStatus and auto-show checks consume to refresh customers, move the camera or play
 * the mid cutscene. Energy and diamond awards are granted at once but held back on the property
 * views by delay entries until the reward UI or a scene change removes them. Cutscene paths depend
 * on the current map and, for the closing one, on completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

public class FoodTruckActivityController : ActivityController
{
    /// <summary>
    /// Count at which the mid cutscene plays and the period can leave Mid; it is also one of the
    /// award milestones.
    /// </summary>
    public const int MID_FOOD_COUNT = 15;

    /// <summary>
    /// Food cap: AddFood does nothing once the count equals it, and reaching it marks the model
    /// completed.
    /// </summary>
    public const int MAX_FOOD_COUNT = 30;

    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/DailyEventFoodTruck/MapUIFoodTruckBox.prefab";

    public const string ICON_IMG = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckIcon.png";

    public const string LV_BTN_IMG = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckLevelIcon.png";

    public const string ENTRY_PATH = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckEntry.prefab";

    public const string SOUND_ICE_CREAN_DROP = "Assets/Art/AbResources/DailyEventFoodTruck/Ice_Cream_Drop_SFX.wav";

    public const string SOUND_ICE_REWARD_FLY_IN = "Assets/Art/AbResources/DailyEventFoodTruck/Reward_Fly_In.wav";

    /// <summary>
    /// Awards from the latest milestone, read by the level reward UI to animate them; cleared on
    /// init and before a map scene shows.
    /// </summary>
    public List<SystemAwardItem> currAwards;
    /// <summary>
    /// Handles of the delay entries AddAwards put on the gold and energy views, kept so they can be
    /// removed later.
    /// </summary>
    public PropertyViewDelayInfo<int> currGoldDelayInfo;
    public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo;

    /// <summary>
    /// Set by AddFood and consumed by UpdateMapItemsStatus, so customers are refreshed once per
    /// food gain.
    /// </summary>
    private bool _shouldRefreshCustomers = false;
    /// <summary>
    /// Set when a new customer tier is reached on the house map; consumed once by
    /// CheckActUIBlockMapSceneAutoShow.
    /// </summary>
    private bool _shouldMoveCamera = false;

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_FoodTruck_B;
    }

    public override Type GetEntryType { get { return typeof(FoodTruckActivityEntry); } }

    public override string GetEntryPrefabPath { get { return ENTRY_PATH; } }
    public override string GetActivityName() {
        return "冰淇淋卡车活动";
    } 
    protected override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventfoodtruck.ab", "c101.ab"};
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    /// <summary>
    /// Persistent progress (food count, period, cutscene and completion flags, time left), shared
    /// with the entry and UIs.
    /// </summary>
    FoodTruckActivityUserModel _userModel = new FoodTruckActivityUserModel();
    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return FoodTruckActivityEntry.Instance;
    }

    protected override bool GetIsMapItemsReady()
    {
        return IcecreamCar.instance != null;
    }

    /// <summary>
    /// Removes pending delay entries before resetting, so no held-back gold or energy stays from an
    /// earlier run.
    /// </summary>
    protected override void OnInited() {
        currAwards = null;
        if (currGoldDelayInfo != null || currEnergyDelayInfo != null) {
            ClearDelayInfos();
        }
        _shouldRefreshCustomers = false;
        _shouldMoveCamera = false;
    }

    /// <summary>
    /// A loaded Mid period moves to End only when the count is above MID_FOOD_COUNT; at exactly 15
    /// it stays Mid until the main UI, which uses &gt;=, moves it.
    /// </summary>
    protected override void OnUserModelDeserialized()
    {
        if (_userModel.period == (int)IcecreamPeriod.Mid && _userModel.foodCount > MID_FOOD_COUNT) {
            _userModel.period = (int)IcecreamPeriod.End;
        }
    }

    /// <summary>
    /// Drops pending award display state so stale held-back amounts and awards don't carry into the
    /// new scene.
    /// </summary>
    protected override void OnReadyToShowMapScene(MapType mapType) {
        this.currAwards = null;
        ClearDelayInfos();
    }

    /// <summary>
    /// Hidden outside the main map or while visiting; created and refreshed while the activity runs
    /// and its close cutscene hasn't finished; destroyed otherwise.
    /// </summary>
    protected override void UpdateMapItemsStatus (HopEnvStatus status)
    {
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (IcecreamCar.instance != null)
            {
                IcecreamCar.instance.gameObject.SetActive(false);
            }
        }
        else
        {
            if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished) {
                // Path and name are config format strings filled with the current map, so each map
                // loads its own truck; nothing is created on the activity map.
                if (IcecreamCar.instance == null && !GameManager.Instance.IsActivityMap())
                {
                    string path = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_FoodTruck_B), GameManager.Instance.User.CurrentMap);
                    var name = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_FoodTruck_B), GameManager.Instance.User.CurrentMap);
                    GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(path, null);
                    if (prefab != null) {
                        GameObject obj = GameObject.Instantiate(prefab);
                        obj.name = name;
                        EventTriggerListener.Get(obj).onClick += OnFoodTruckClicked;
                    }
                }
                if (IcecreamCar.instance != null) {
                    // The truck stays hidden until the opening cutscene has been triggered.
                    IcecreamCar.instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
                    if (_shouldRefreshCustomers) {
                        // Count to customer tier: 1-2 gives 1, 3-5 gives 2, 6-8 gives 3, 9-11
                        // gives 4, 12 or more gives 5; at 0 no refresh call is made, but the flag
                        // is still cleared.
                        if (_userModel.foodCount >= 1 && _userModel.foodCount <= 2) {
                            IcecreamCar.instance.RefreshCustomer(1);
                        } else if (_userModel.foodCount >= 3 && _userModel.foodCount <= 5)
                        {
                            IcecreamCar.instance.RefreshCustomer(2);
                        } else if (_userModel.foodCount >= 6 && _userModel.foodCount <= 8)
                        {
                            IcecreamCar.instance.RefreshCustomer(3);
                        } else if (_userModel.foodCount >= 9 && _userModel.foodCount <= 11)
                        {
                            IcecreamCar.instance.RefreshCustomer(4);
                        } else if (_userModel.foodCount >= 12)
                        {
                            IcecreamCar.instance.RefreshCustomer(5);
                        }
                        _shouldRefreshCustomers = false;
                        // These are the first counts of each tier, so the camera moves only when a
                        // tier was just entered, e.g. going from 5 to 6 food.
                        if (_userModel.foodCount == 1 || _userModel.foodCount == 3 || _userModel.foodCount == 6 || _userModel.foodCount == 9 || _userModel.foodCount == 12) {
                            if (GameManager.Instance.User.CurrentMap == MapType.House && GetPeriod() == ActivityPeriod.Started) {
                                _shouldMoveCamera = true;
                            }
                        }
                    }
                }
            } else {
                // Outside the running window customers are reset to tier 0 before the truck is
                // destroyed.
                if (IcecreamCar.instance != null) {
                    IcecreamCar.instance.RefreshCustomer(0);
                    GameObject.DestroyImmediate(IcecreamCar.instance.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// With no current user both handles are left untouched.
    /// </summary>
    void ClearDelayInfos() {
        if (UserInfo.Current != null) {
            if (currGoldDelayInfo != null) {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(currGoldDelayInfo);
                currGoldDelayInfo = null;
            }
            if (currEnergyDelayInfo != null) {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                currEnergyDelayInfo = null;
            }
        }
    }

    /// <summary>
    /// At the cap it returns without setting the refresh flag. After the model's AddFood, the new
    /// count is matched against milestones 2, 5, 9, 15, 18, 23 and 30; e.g. if the count goes from
    /// 8 to 9, GetAwardsConfig(9) is granted and tracked as tier Three. Tracking reports LevelMap
    /// as source while the period is Before, otherwise FoodTruck.
    /// </summary>
    public void AddFood() {
        if (_userModel.foodCount == MAX_FOOD_COUNT) {
            return;
        }
        _shouldRefreshCustomers = true;
        _userModel.AddFood();
        if (_userModel.foodCount == 2)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(2);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.One, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        else if (_userModel.foodCount == 5)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(5);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.Two, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        else if (_userModel.foodCount == 9)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(9);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.Three, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        else if (_userModel.foodCount == MID_FOOD_COUNT)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(MID_FOOD_COUNT);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.Four, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        else if (_userModel.foodCount == 18)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(18);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.Five, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        else if (_userModel.foodCount == 23)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(23);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.Six, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        else if (_userModel.foodCount == MAX_FOOD_COUNT)
        {
            List<SystemAwardItem> awards = _userModel.GetAwardsConfig(MAX_FOOD_COUNT);
            AddAwards(awards);
            Tracker.Instance.TrackGetIceRewards(GetConfig().Id, (int)GetIceExpandType.Seven, awards, _userModel.period == (int)IcecreamPeriod.Before ? (int)GetIceRewardsFromType.LevelMap : (int)GetIceRewardsFromType.FoodTruck);
        }
        // Completion makes the activity closable and selects the completion cutscene.
        if (_userModel.foodCount >= MAX_FOOD_COUNT) {
            _userModel.isCompleted = true;
        }
   }

    /// <summary>
    /// Grants each award through the user; for unlimited energy and diamonds it first adds a
    /// float.MaxValue delay entry to the matching view and keeps its handle for later removal.
    /// currAwards is set even when the list is null.
    /// </summary>
    void AddAwards(List<SystemAwardItem> awards) {
        if (awards != null) {
            foreach (var award in awards) {
                if (award.type == SysteItemType.UnlimitEnergy) {
                    PropertyViewDelayInfo<EnergyStruct> delayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, award.num), true, false);
                    currEnergyDelayInfo = delayInfo;
                } else if (award.type == SysteItemType.Diamond) {
                    PropertyViewDelayInfo<int> delayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, award.num, true, false);
                    currGoldDelayInfo = delayInfo;
                }
                GameManager.Instance.User.GetAward(award, TrackGotSource.FoodTruckActivity);
            }
        }
        currAwards = awards;
    }

    /// <summary>
    /// Maps other than House, Island and Downtown get null.
    /// </summary>
    protected override string GetStartCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House) {
            return IcecreamConfig.Instance.staticItem.beginCutscenePath_House;
        } else if (mapType == MapType.Island) {
            return IcecreamConfig.Instance.staticItem.beginCutscenePath_Island;
        } else if (mapType == MapType.Downtown) {
            return IcecreamConfig.Instance.staticItem.beginCutscenePath_Downtown;
        }
        return null;
    }

    /// <summary>
    /// The completion variant when all food was collected, else the end variant; null on other
    /// maps.
    /// </summary>
    protected override string GetCloseCutscenePath(MapType mapType) {
        if (mapType == MapType.House) {
            return _userModel.isCompleted ? IcecreamConfig.Instance.staticItem.completeCutscenePath_House : IcecreamConfig.Instance.staticItem.endCutscenePath_House;
        } else if (mapType == MapType.Island) {
            return _userModel.isCompleted ? IcecreamConfig.Instance.staticItem.completeCutscenePath_Island : IcecreamConfig.Instance.staticItem.endCutscenePath_Island;
        } else if (mapType == MapType.Downtown) {
            return _userModel.isCompleted ? IcecreamConfig.Instance.staticItem.completeCutscenePath_Downtown : IcecreamConfig.Instance.staticItem.endCutscenePath_Downtown;
        }
        return null;
    }

    string GetMidCutsceneName() {
        if (GameManager.Instance.User.CurrentMap == MapType.House)
        {
            return IcecreamConfig.Instance.staticItem.midCutscenePath_House;
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Island)
        {
            return IcecreamConfig.Instance.staticItem.midCutscenePath_Island;
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Downtown)
        {
            return IcecreamConfig.Instance.staticItem.midCutscenePath_Downtown;
        }
        return null;
    }

    /// <summary>
    /// Compares the finished path with this map's paths: after the start cutscene the main UI
    /// auto-shows if Started; the close cutscene needs nothing; after the mid cutscene, with time
    /// left, the truck's customer check resumes and the main UI opens.
    /// </summary>
    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName) {
        if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap)) {
            if (GetPeriod() == ActivityPeriod.Started) {
                PopupPanelManager.Current.ShowFoodTruckActivityMainUI(true);
            }
        } else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap)) {} else if (cutscenePath == GetMidCutsceneName() && _userModel.timeLeft > 0) {
            if (IcecreamCar.instance != null) {
                IcecreamCar.instance.RecoverCheckCustom();
            }
            PopupPanelManager.Current.ShowFoodTruckActivityMainUI(true);
        }
    }

    /// <summary>
    /// Fires once: it needs the period field still at zero, the count at MID_FOOD_COUNT or more, an
    /// active main map with a truck, and a normal running activity; setting Mid stops repeats.
    /// </summary>
    bool CheckMidCutscenePlay()
    {
        if (_userModel.period == 0 && _userModel.foodCount >= MID_FOOD_COUNT && GameManager.Instance.IsActiveMainMapScene() && IcecreamCar.instance != null && GetPeriod() == ActivityPeriod.Started && GetStatus() == ActivityStatus.Normal) {
            PlayCutscene(GetMidCutsceneName(), CutsceneStartType.Event);
            _userModel.period = (int)IcecreamPeriod.Mid;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when it started a cutscene; the mid cutscene wins, and a due camera move waits
    /// for a later check.
    /// </summary>
    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        if (CheckMidCutscenePlay()) { return true; }
        if (mapType == MapType.House) {
            if (_shouldMoveCamera) {
                this.PlayCutscene(IcecreamConfig.Instance.staticItem.cameraMoveCutscene, CutsceneStartType.OtherNoBlock);
                _shouldMoveCamera = false;
                return true;
            }
        }
        return false;
    }

    public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        if (CheckPlayCloseCutscene() != null) {
            IcecreamCar.instance.RefreshCustomer(0);
            return true;
        }
        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        if (CheckPlayStartCutscene() != null) {
            Tracker.Instance.TrackOpenIceTruck(GetConfig().Id);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The loading screen calls GotoHouseMap, which changes map by the House enum name.
    /// </summary>
    void LoadHouseMap() {
        LoadingTips.Instance.Show(true, GotoHouseMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
    }

    void GotoHouseMap() {
        HopEnvController.Current.ChangeMap(MapType.House.ToString());
    }

    /// <summary>
    /// A null status never counts; cheat mode also accepts other levels.
    /// </summary>
    public override bool IsLevelTypeAvailable(LevelStatus levelStatus) {
        if (GameManager.Instance.IsCheat) {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        } else {
            return levelStatus != null && levelStatus.IsMainOrBonusLevel();
        }
    }
    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus)) {
            AddFood();
        }
    }

    /// <summary>
    /// Opens the main UI only while Started and when the truck allows clicks.
    /// </summary>
    private void OnFoodTruckClicked(GameObject go) {
        if (GetPeriod() == ActivityPeriod.Started && IcecreamCar.instance != null && IcecreamCar.instance.IsCanClick()) {
            PopupPanelManager.Current.ShowFoodTruckActivityMainUI();
        }
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer) {
        _shouldRefreshCustomers = false;
    }

    /// <summary>
    /// json holds the closed activity's config at index 0 and user data at index 1. If no mail was
    /// sent and IsCrossDayLocal holds for the stored lastRefreshTime, a local mail is queued and
    /// the flag set, so it goes out once. The flag is copied to the live model only when the config
    /// ids match.
    /// </summary>
    public static void DelayOption()
    {
        MTJSONObject[] json = ActivityManager.Instance.GetLastCloseConfigAndUserData(ActivityType.DailyEvent_FoodTruck_B);
        if (json != null)
        {
            MTJSONObject  config = json[0];
            MTJSONObject userData = json[1];
            bool hasSentMail = userData.GetBool("hasSentMail",false);
            if (!hasSentMail)
            {
                long lastTime = userData.GetLong("lastRefreshTime", 0);
                if (TimeManager.IsCrossDayLocal(lastTime))
                {
                    MailManager.current.AddLocalMail("Localmail_FoodTruck", MailData.EMailType.LocalMail);
                    userData.Set("hasSentMail", true);
                }
            }
            FoodTruckActivityController controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
            if (controller != null && controller.GetConfig().Id == config.GetInt("activityID", 0))
            {
                controller.GetUserModel().hasSentMail = userData.GetBool("hasSentMail", false);
            }
        }
    }

}
