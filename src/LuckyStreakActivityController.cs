/*
 * Runs the lucky streak activity: counting consecutive level wins, choosing rewards by streak
 * length, and managing the carriage object on the map. When an award-eligible level starts, the
 * saved streak is copied into _streakCountBeforeLevel and the saved value is set to 0, so quitting
 * or losing leaves it at 0. A win writes back the copied value plus one. Queries take
 * isPlayingLevel to choose between the copied and the saved value. The user model stores three
 * counters and drops them once the activity is closed and its closing cutscene has triggered.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

using Guid = System.String;
using System;

public class LuckyStreakActivityController : ActivityController {
    /// <summary>
    /// Highest reward tier; longer streaks still receive this tier's rewards.
    /// </summary>
    public const int MAX_STREAK_COUNT = 6;

    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/MapUILuckyStreak.prefab";
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LevelUI_Entry.prefab";
    public const string ADD_FIVE_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_QuitComfirm.prefab";

    public const string GRADE_ICON_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_GradeIcon{0}.png";

    private LuckyStreakActivityUserModel _userModel = new LuckyStreakActivityUserModel();

    /// <summary>
    /// Streak as it stood when the current level started; -1 until a level starts and again after
    /// OnInited.
    /// </summary>
    private int _streakCountBeforeLevel = -1;

    //--method
    public List<SystemAwardItem> GetAwards(bool isPlayingLevel) {
        var streakCount = GetStreakCount(isPlayingLevel);
        var items = new List<SystemAwardItem>();
        if (streakCount <= 0) {
            items = LuckyStreakConfig.Instance.GetRewardsItemsByStreakCount(0);
        } else {
            items = LuckyStreakConfig.Instance.GetRewardsItemsByStreakCount(Math.Min(streakCount, MAX_STREAK_COUNT));
        }

        return items;
    }

    public int GetStreakCount(bool isPlayingLevel) {
        if (isPlayingLevel) {
            return _streakCountBeforeLevel;
        } else {
            return _userModel.streakCount;
        }
    }

    //--override
    public override ActivityType GetActivityType() {
        return ActivityType.DailyEvent_LuckyStreak;
    }

    public override ActivityUserModel GetUserModel() {
        return _userModel;
    }

    public override string GetActivityName() {
        return "幸运连胜活动";
    }

    protected override string[] GetDownloadResNames() {
        return new string[] { "dailyeventluckystreak.ab", "c103.ab" };
    }

    public override bool ContainsMapEntry() {
        return true;
    }

    public override ActivityEntryType GetActivityEntryType() {
        return ActivityEntryType.LevelStart;
    }

    public override Type GetEntryType { get { return typeof(LuckyStreakLevelEntry); } }

    public override string GetEntryPrefabPath { get { return ICON_PREFAB; } }

    protected override bool GetIsMapItemsReady() {
        return LuckyStreakCarriage.instance != null;
    }

    protected override void OnInited() {
        _streakCountBeforeLevel = -1;
    }

    /// <summary>
    /// Three cases: hide the carriage outside the main map, during a visit or on the island map.
    /// Create and show it between start and close while the closing cutscene is unfinished.
    /// Otherwise destroy it.
    /// </summary>
    protected override void UpdateMapItemsStatus(HopEnvStatus status) {
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit || GameManager.Instance.User.CurrentMap == MapType.Island) {
            if (LuckyStreakCarriage.instance != null) {
                LuckyStreakCarriage.instance.gameObject.SetActive(false);
            }
            return;
        } else if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished) {
            // Creates one only when none exists and the current map is not an activity map. The
            // path and name templates are filled with the current map type's name.
            if (LuckyStreakCarriage.instance == null && !GameManager.Instance.IsActivityMap()) {
                string path = string.Format(
                        ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_LuckyStreak),
                        GameManager.Instance.User.CurrentMap.ToString());
                string name = string.Format(
                        ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_LuckyStreak),
                        GameManager.Instance.User.CurrentMap.ToString());

                var prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(path);
                // If the prefab fails to load, nothing is created and the instance stays null.
                // LuckyStreakCarriage.instance is set by the carriage's own Awake, not here.
                if (prefab != null) {
                    var go = GameObject.Instantiate(prefab);
                    go.name = name;

                    EventTriggerListener.Get(go).onClick += OnMapCarClicked;
                }
            }

            if (LuckyStreakCarriage.instance != null) {
                // The carriage is visible only after the opening cutscene has been triggered.
                LuckyStreakCarriage.instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
            }
        } else {
            if (LuckyStreakCarriage.instance != null) {
                GameObject.DestroyImmediate(LuckyStreakCarriage.instance.gameObject);
            }
        }
    }

    /// <summary>
    /// On the first main-map visit while the activity is running, marks the opening cutscene as
    /// triggered and finished, unlocks characters, tracks the event and opens the main UI with open
    /// type "0". It returns true only in that case; later calls return false because the flags are
    /// already set.
    /// </summary>
    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype) {
        if (GameManager.Instance.IsActiveMainMapScene() && GetPeriod() == ActivityPeriod.Started) {
            if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished) {
                GetUserModel().isOpenCutsceneTriggered = true;
                GetUserModel().isOpenCutsceneFinished = true;

                CheckUnlockCharacters();
                RefreshResidentElements();

                Tracker.Instance.TrackOpenLS(GetConfig().Id.ToString());

                if (LuckyStreakCarriage.instance != null) {
                    LuckyStreakCarriage.instance.PlayStillAnim();
                }

                Tracker.Instance.TrackLSPanel("0", "0", GetConfig().Id.ToString());
                PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("0");
                return true;
            }
        }

        return false;
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus) {
        return false;
    }

    /// <summary>
    /// Must run before OnLevelWined for the same level, which rebuilds the streak from the value
    /// copied here.
    /// </summary>
    protected override void OnLevelStarted(LevelStatus levelStatus) {
        if (IsCanGetAwardsInLevel(levelStatus)) {
            _userModel.lastStreakCount = _userModel.streakCount;
            _streakCountBeforeLevel = _userModel.streakCount;
            _userModel.streakCount = 0;
        }
    }

    protected override void OnLevelWined(LevelStatus levelStatus) {
        if (IsCanGetAwardsInLevel(levelStatus)) {
            // Example: a copied streak of 2 becomes 3. A copied value of 0 becomes 1, which also
            // counts a new round below.
            _userModel.streakCount = _streakCountBeforeLevel + 1;

            if (_userModel.streakCount == 1) {
                _userModel.roundCount++;
            }

            // The first value is the tier after capping at MAX_STREAK_COUNT; the last is the
            // uncapped streak.
            Tracker.Instance.TrackGotLSRewards(Mathf.Min(_userModel.streakCount, MAX_STREAK_COUNT).ToString(), GetConfig().Id.ToString(),
                    _userModel.roundCount.ToString(), _userModel.streakCount.ToString());
        }
    }

    /// <summary>
    /// Acts only while the activity is running and the map is not paused; opens the main UI with
    /// open type "2".
    /// </summary>
    void OnMapCarClicked(GameObject go) {
        if (GetPeriod() == ActivityPeriod.Started && !MapManager.Current.IsPause() && LuckyStreakCarriage.instance != null) {
            LuckyStreakCarriage.instance.PlayClickAnim(null);

            PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("2");
            Tracker.Instance.TrackLSPanel("0", "2", GetConfig().Id.ToString());
        }
    }
}

//==================================================
//Lucky Streak User Model
//==================================================
public class LuckyStreakActivityUserModel : ActivityUserModel {
    public int streakCount = 0;
    /// <summary>
    /// Streak as it was before the most recent award-eligible level started.
    /// </summary>
    public int lastStreakCount = 0;
    public int roundCount = 0;

    public override void Reset() {
        base.Reset();

        streakCount = 0;
        lastStreakCount = 0;
        roundCount = 0;
    }

    public override QuabeRex.Utils.MTJSONObject SerializeToJson(bool clear = false) {
        var data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered) {
            data.Add("streakCount", streakCount);
            data.Add("lastStreakCount", lastStreakCount);

            data.Add("roundCount", roundCount);
        }

        return data;
    }

    public override void DeserializeFromJson(QuabeRex.Utils.MTJSONObject data) {
        base.DeserializeFromJson(data);
        if (data != null) {
            streakCount = data.GetInt("streakCount", 0);
            lastStreakCount = data.GetInt("lastStreakCount", 0);
            roundCount = data.GetInt("roundCount", 0);
        } else {
            Reset();
        }
    }
}
