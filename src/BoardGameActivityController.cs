/*
 * Runs the board game activity on top of the shared activity controller. It supplies the download
 * bundle, the entry type and the cutscene paths, and it creates, shows, hides or destroys the
 * board's map items as the period and scene change. It also decides which popup or cutscene blocks
 * the map scene's auto-show. Rolls are added to the user model in two ways: from level wins, which
 * are capped per day, and from a daily login grant that is checked on refresh and after each
 * cutscene. That daily grant also resets the per-day win counter and the notice flag.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class BoardGameActivityController : ActivityController
{
    //活动UI界面资源
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameMain.prefab";
    public const string RANDOM_UI_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameRandomView.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameDescription.prefab";
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameEventEntry.prefab";

    /// <summary>
    /// Format strings where {0} is a prefab name, so the name "Intro" gives
    /// ".../BoardGame/Cutscenes/Intro.prefab".
    /// </summary>
    public const string CELL_PATH = "Assets/Art/AbResources/Activity/BoardGame/Board/{0}.prefab";
    public const string CUTSCENE_PATH = "Assets/Art/AbResources/Activity/BoardGame/Cutscenes/{0}.prefab";

    //系统奖励
    public const string SYSTEMITEM_AWARD_VIEW =
        "Assets/Art/AbResources/Activity/BoardGame/BoardGameActivitySystemAwardItemView.prefab";

    /// <summary>
    /// Holds all of this activity's per-user state, and the base class and the entry read it
    /// through GetUserModel.
    /// </summary>
    private BoardGameActivityUserModel _userModel = new BoardGameActivityUserModel();

    // 每次打开跳过黑屏自动播放的字段，方便从设置页面触发剧情
    private int _autoPlayCutsceneType = -1;

    /// <summary>
    /// A value above zero is used once by CheckActUIBlockMapSceneAutoShow, which plays that
    /// cutscene type and then sets it back to -1. Zero or negative values are ignored there.
    /// </summary>
    public int AutoPlayCutsceneType
    {
        get { return _autoPlayCutsceneType; }
        set { _autoPlayCutsceneType = value; }
    }

    /// <summary>
    /// Joins the configured activity id and the model version, so id 12 with version 3 gives
    /// "12.3". This string tags the tracking calls.
    /// </summary>
    public string UnitId()
    {
        return string.Format("{0}.{1}", GetConfig().Id, _userModel.Version);
    }

    //Level通关完成
    public void GotPassLevelAward()
    {
        // With a cap of 5, counts 0 to 4 each grant a roll, count 5 sets the one-time notice, and
        // later wins grant nothing. The counter goes up in every case, so the equality branch runs
        // at most once until the daily reset.
        if (_userModel.DailyPassLevelCount < BoardGameActivityConfig.Current.DailyLevelRollMax)
        {
            _userModel.AddRoll(BoardGameActivityRollSource.PassLevel);
        }
        else if (_userModel.DailyPassLevelCount == BoardGameActivityConfig.Current.DailyLevelRollMax)
        {
            _userModel.PassLevelMaxNotice = true;
        }
        ++_userModel.DailyPassLevelCount;
    }

    protected override string[] GetDownloadResNames()
    {
        // Asset bundle that the base class downloads for this activity.
        return new string[] {"boardgameactivity.ab"};
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.BoardGame;
    }

    public override string GetActivityName()
    {
        return this.GetActivityType().ToString();
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override System.Type GetEntryType
    {
        get { return typeof (BoardGameActivityEntry); }
    }

    public override string GetEntryPrefabPath
    {
        get { return ENTRY_PREFAB; }
    }

    protected override bool GetIsMapItemsReady()
    {
        // Map items count as ready once a board map controller exists in the scene.
        return BoardGameActivityMapController.Current != null;
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        // Cutscene type 0 is the opening one, and GetCloseCutscenePath uses type 1. An empty or
        // null name is returned without formatting.
        string cutscene = BoardGameActivityConfig.Current.GetCutscene(0, mapType, GameManager.Instance.User);
        if (!string.IsNullOrEmpty(cutscene))
        {
            cutscene = string.Format(CUTSCENE_PATH, cutscene);
        }
        return cutscene;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        string cutscene = BoardGameActivityConfig.Current.GetCutscene(1, mapType, GameManager.Instance.User);
        if (!string.IsNullOrEmpty(cutscene))
        {
            cutscene = string.Format(CUTSCENE_PATH, cutscene);
        }
        return cutscene;
    }

    protected override void OnStarted()
    {
        string policy = string.Empty;
        // If the stored user data is null, nothing is scanned and the policy stays empty.
        List<MTJSONObject> allHistory = ActivityManager.Instance.GetHistoryConfig(ActivityType.BoardGame);
        MTJSONObject data = ActivityManager.Instance.GetUserDataModel().Data;
        if (data != null)
        {
            for (int i = 0; i < allHistory.Count; i++)
            {
                int activityId = allHistory[i].GetInt("activityID", -1);
                // The loop breaks at the first history entry whose id differs from the current
                // one, whether or not stored data exists for it. Only that one entry is ever
                // consulted.
                if (activityId != GetConfig().Id)
                {
                    MTJSONObject input = data.Get(activityId.ToString());
                    if (input != null)
                    {
                        policy = input.GetString("policy", string.Empty);
                    }
                    break;
                }
            }
        }
        // InitPolicy gets the inherited policy or an empty string, and a non-empty cheat panel
        // value replaces its result.
        _userModel.Policy = BoardGameActivityConfig.Current.InitPolicy(policy);
        if (!string.IsNullOrEmpty(CheatPanel.gameBoardPolicy))
        {
            _userModel.Policy = CheatPanel.gameBoardPolicy;
        }
    }

    public override bool Refresh(float delta)
    {
        // The daily roll check runs only when the base refresh reports true.
        if (base.Refresh(delta))
        {
            CheckDailyAddRool();
            return true;
        }

        return false;
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // On the main map and when not visiting, the items must exist and be active while the
        // period is between started and closed and the closing cutscene is unfinished. In any
        // other case they are destroyed. Off the main map, or while visiting, they are only
        // hidden.
        if (QuabeRex.Singleton<GameManager>.Instance.IsMainMapScene() &&
            (status != HopEnvStatus.Visit))
        {
            if (ActivityManager.IsStarted2Closed(this.GetPeriod()) && !_userModel.isCloseCutsceneFinished)
            {
                //地图未加在活动Item
                if (BoardGameActivityMapController.Current == null &&
                    !GameManager.Instance.IsActivityMap())
                {
                    //获取当前地图配置的ActiveItem路径
                    var itemsPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.BoardGame),
                        GameManager.Instance.User.CurrentMap.ToString());
                    // 获取主场景中当前地图的ActiveItem名称
                    var itemsName = string.Format(
                        ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.BoardGame),
                        GameManager.Instance.User.CurrentMap.ToString());

                    //生成活动map
                    GameObject obj = AssetBundleManager.Instance.LoadAsset<GameObject>(itemsPath);
                    // A missing asset leaves the map without items, and nothing is logged.
                    if (obj != null)
                    {
                        GameObject itemObj = Object.Instantiate(obj);
                        // Renames the instance to the configured item name with the current map
                        // filled in.
                        itemObj.name = itemsName;
                    }
                }

                // Reactivates items that the hiding branch below left inactive.
                if (BoardGameActivityMapController.Current != null &&
                    !BoardGameActivityMapController.Current.gameObject.activeSelf)
                {
                    BoardGameActivityMapController.Current.gameObject.SetActive(true);
                }
            }
            else
            {
                if (BoardGameActivityMapController.Current != null)
                {
                    // Outside that window, or once the closing cutscene is done, the items are
                    // destroyed rather than hidden.
                    Object.DestroyImmediate(BoardGameActivityMapController.Current.gameObject);
                }
            }
        }
        else if (BoardGameActivityMapController.Current != null)
        {
            BoardGameActivityMapController.Current.gameObject.SetActive(false);
        }
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // A win grants progress only when the base class allows awards for that level status.
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            GotPassLevelAward();
        }
    }

    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        // Checks run in priority order: the cap notice alert, then a queued cutscene, then the
        // main UI when a step is in progress or a roll is pending. Each returns true at once, so
        // at most one shows per call.
        if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene())
        {
            if (_userModel.PassLevelMaxNotice)
            {
                // The flag is cleared before the alert, so the notice shows only once per cap hit.
                _userModel.PassLevelMaxNotice = false;
                AlertInfo alert = new AlertInfo();
                alert.content = LangConfig.Current.GetLangByKey("Boardgame_AnticheatPopup");
                PopupPanelManager.Current.ShowAlert(PopupPanelType.BoardGameActivityMaxPassLevelAwardCount, alert, AlertType.OK);
                return true;
            }
            if (this.AutoPlayCutsceneType > 0)
            {
                string cutscene = BoardGameActivityConfig.Current.GetCutscene(this.AutoPlayCutsceneType, mapType,
                    GameManager.Instance.User);
                if (!string.IsNullOrEmpty(cutscene))
                {
                    PlayCutscene(string.Format(CUTSCENE_PATH, cutscene), CutsceneStartType.Event);
                }
                else
                {
                    // An unconfigured cutscene type is only logged. The type is still reset and
                    // auto-show is still blocked.
                    MTDebug.LogError("[BoardGameActivityController] AutoPlayCutsceneType = " + this.AutoPlayCutsceneType +
                                     ", mapType = " + mapType);
                }
                this.AutoPlayCutsceneType = -1;
                return true;
            }

            if (_userModel.Step != BoardGameActivtyStep.None || _userModel.HasRoll)
            {
                PopupPanelManager.Current.ShowBoardGameActivityMainUI(true);
                return true;
            }
        }

        return false;
    }

    public override bool CheckActOverBlockMapSceneAutoShow(MapType mapType)
    {
        // Begin and end checks apply only to normal maps.
        if (!AreaConfig.IsNormalMap(mapType))
        {
            return false;
        }

        // A non-null result from the base check blocks auto-show.
        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType mapType)
    {
        if (!AreaConfig.IsNormalMap(mapType))
        {
            return false;
        }

        if (CheckPlayStartCutscene() != null)
        {
            // Tracks the board opening with the raw type-0 cutscene name, the current policy and
            // the unit id.
            Tracker.Instance.TrackBoardGameOpenBoard(
                BoardGameActivityConfig.Current.GetCutscene(0, mapType, GameManager.Instance.User),
                _userModel.Policy, UnitId());
            return true;
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        // Closing waits until time has run out, no step is in progress, no roll is pending, and
        // the main UI is either absent or idle.
        return _userModel.timeLeft <= 0 && _userModel.Step == BoardGameActivtyStep.None && !_userModel.HasRoll
               && (BoardGameActivityMainUI.Current == null || BoardGameActivityMainUI.Current.IsIdel);
    }

    protected override void OnClosed(bool byServer)
    {
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // Checks the daily grant again after any cutscene, because the grant needs the opening
        // cutscene to be finished.
        CheckDailyAddRool();
    }

    private void CheckDailyAddRool()
    {
        // The grant fires once per local day, compared against the stored timestamp, which is then
        // set to now. It also resets the daily win count and the notice flag, so the level-win cap
        // starts over.
        if (GetPeriod() == ActivityPeriod.Started && _userModel.isOpenCutsceneFinished &&
            TimeManager.IsCrossDayLocal(_userModel.LastDailyLoginAwardTime, false))
        {
            _userModel.AddRoll(BoardGameActivityRollSource.DailyLogin);
            _userModel.LastDailyLoginAwardTime = TimeUtil.GetUTCTimestamp(true);
            _userModel.DailyPassLevelCount = 0;
            _userModel.PassLevelMaxNotice = false;
        }
    }
}
