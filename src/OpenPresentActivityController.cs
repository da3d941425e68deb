/*
 * Runs a chest-per-level-streak activity. On start, the player's current max level is saved as
 * startLevel. Each qualifying win increments levelPass and, when OpenPresentConfig returns awards
 * for that count, builds GiftData for the reward box. GiftData is cleared at each level start, and
 * the level awards UI needs it set. CheckActivityComplete marks the model completed once levelPass
 * reaches the configured max level, which also allows the activity to close.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

public class OpenPresentActivityController : ActivityController {
    private const string _AB_NAME = "openpresent.ab";
    public const string MAIN_UI_PATH = "Assets/Art/AbResources/Activity/OpenPresent/OpenPresentMainUI.prefab";
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/OpenPresent/LevelUI_Entry.prefab";
    public const string LEVEL_REWARD_UI = "Assets/Art/AbResources/Activity/OpenPresent/LevelUI_Reward.prefab";
    public const string LEVEL_REWARD_BOX = "Assets/Art/AbResources/Activity/OpenPresent/OpenPresentBox.prefab";

    private OpenPresentActivityUserModel _userModel = new OpenPresentActivityUserModel();

    /// <summary>
    /// This is read from GetConfig on every access. Every OpenPresentConfig lookup here pairs it
    /// with startLevel.
    /// </summary>
    public int ConfigAwardCount {
        get {
            return GetConfig().AwardCount;
        }
    }

    public OpenGiftView.Data GiftData { get; private set; }

    protected override string[] GetDownloadResNames() {
        return new string[] { _AB_NAME };
    }

    public override ActivityType GetActivityType() {
        return ActivityType.OpenPresent;
    }

    public override string GetActivityName() {
        return "连续通关宝箱";
    }

    public override ActivityUserModel GetUserModel() {
        return _userModel;
    }

    public override string GetEntryPrefabPath {
        get { return ENTRY_PREFAB; }
    }

    public override Type GetEntryType {
        get { return typeof(OpenPresentActivityLevelEntry); }
    }

    public override ActivityEntryType GetActivityEntryType() {
        return ActivityEntryType.LevelStart;
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus) {
        return base.IsNeedShowLevelAwardsUI(levelStatus)
            && GiftData != null;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype) {
        // This runs only until both cutscene flags are true. Because it sets both before showing
        // the main UI, the UI opens this way at most once.
        if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished) {
            // It needs the main map scene and a current panel manager; otherwise nothing is
            // flagged and the method returns false.
            if (Singleton<GameManager>.Instance.IsActiveMainMapScene() && PopupPanelManager.Current != null) {
                GetUserModel().isOpenCutsceneTriggered = true;
                GetUserModel().isOpenCutsceneFinished = true;
                CheckUnlockCharacters();
                RefreshResidentElements();
                PopupPanelManager.Current.ShowOpenPresentMainUI(true);
                return true;
            }
        }
        return false;
    }

    protected override void OnStarted() {
        InitStartLevel();

        // The tracked level range uses the startLevel that InitStartLevel has just stored.
        List<int> awardLevels = OpenPresentConfig.Instance.GetAwardLevels(ConfigAwardCount, _userModel.startLevel);
        OpenPresentConfig.OpenPresentInfo info = OpenPresentConfig.Instance.GetInfo(ConfigAwardCount, _userModel.startLevel);
        Tracker.Instance.TrackOpenPresentOpen(GetConfig().Id, info.minLevel, info.maxLevel, awardLevels);
    }

    protected override void OnLevelStarted(LevelStatus levelStatus) {
        GiftData = null;
    }

    protected override void OnLevelWined(LevelStatus levelStatus) {
        // levelPass counts qualifying wins, not level numbers. With startLevel 50, a third
        // qualifying win asks the config for awards at levelPass 3.
        if (IsCanGetAwardsInLevel(levelStatus)) {
            _userModel.levelPass++;
            List<SystemAwardItem> awards = OpenPresentConfig.Instance.GetAwards(ConfigAwardCount, _userModel.startLevel, _userModel.levelPass);
            // An empty award list leaves GiftData null, so IsNeedShowLevelAwardsUI returns false
            // for that win.
            if (Hop.ExtensionList.Count(awards) > 0) {
                GiftData = new OpenGiftView.Data(awards, LEVEL_REWARD_BOX, null, null, null, string.Empty, false, "openpresent_rewardtitle", string.Empty, string.Empty, null);
                GiftData.IssueDelayInfo(true);
            }
        }
    }

    protected override bool GetIsCanClose() {
        return base.GetIsCanClose()
            || _userModel.isCompleted;
    }

    protected override void OnActivityArchivingHandled() {
        // After archiving, startLevel is reset to the current max level and completion is checked
        // again against it.
        if (GetIsStartConditionPassed(null)) {
            InitStartLevel();
            CheckActivityComplete();
        }
    }
    
    protected override void OnUserModelDeserialized() {
        CheckActivityComplete();
    }

    protected override void OnReadyToShowMapScene(MapType mapType) {
        CheckActivityComplete();
    }

    private void CheckActivityComplete() {
        // A zero startLevel skips the check. For example, a config max of 5 marks the model
        // completed once levelPass is 5 or more.
        if (_userModel.startLevel != 0) {
            int maxLevel = OpenPresentConfig.Instance.GetMaxLevel(ConfigAwardCount, _userModel.startLevel);
            if (_userModel.levelPass >= maxLevel) {
                _userModel.isCompleted = true;
            }
        }
    }

    private void InitStartLevel() {
        // This overwrites any earlier start level.
        _userModel.startLevel = Singleton<GameManager>.Instance.User.CurrMaxLevel;
    }
}
