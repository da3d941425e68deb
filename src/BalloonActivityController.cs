using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Controller for the balloon event: the balloons (bombs) a won level made are kept, and counted
/// into the player's score and rank when the map is shown next.
/// </summary>
public class BalloonActivityController : OpeningPopupActivityController
{
    public const string ENTRY_PATH = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntry.prefab";

    private BalloonActivityUserModel _userModel = new BalloonActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventballoon.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Balloon_A;
    }

    public override string GetActivityName()
    {
        return "气球活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override string GetEntryPrefabPath { get { return ENTRY_PATH; } }

    public override System.Type GetEntryType { get { return typeof(BalloonActivityEntry); } }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    /// <summary>
    /// The rivals are made from the groups that the player's group (by the levels passed a day) picks, and
    /// the server is asked for as many robots to name them.
    /// </summary>
    protected override void OnStarted()
    {
        DailyPassLevelCountUserModel dailyPass = GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>();
        _userModel.CreateNPCs(BalloonActivityConfig.Current.GetNPCGroups(dailyPass.DailyPassLevelCount));
        AskRobots();
        _userModel.RefreshRankList();
    }

    private void AskRobots()
    {
        if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames && _userModel.npcs.Count > 0 && GameServerHelper.Instance != null)
        {
            GameServerHelper.Instance.GetEventCRobotsInfo(_userModel.npcs.Count);
        }
    }

    protected override bool GetIsMapItemsReady()
    {
        return FireBalloon.instance != null;
    }

    /// <summary>
    /// The balloon (FireBalloon) stands on the player's own main map from the start until the event
    /// closes; a tap on it opens the event's box.
    /// </summary>
    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (FireBalloon.instance != null)
            {
                FireBalloon.instance.gameObject.SetActive(false);
            }
        }
        else if (ActivityManager.IsStarted2TimeUp(GetPeriod()))
        {
            if (FireBalloon.instance == null && !GameManager.Instance.IsActivityMap())
            {
                string path = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_Balloon_A), GameManager.Instance.User.CurrentMap);
                GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(path, null);
                if (prefab != null)
                {
                    GameObject obj = GameObject.Instantiate(prefab);
                    obj.name = ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_Balloon_A);
                    EventTriggerListener.Get(obj).onClick += OnBalloonClicked;
                }
            }
            if (FireBalloon.instance != null)
            {
                FireBalloon.instance.gameObject.SetActive(true);
            }
        }
        else if (FireBalloon.instance != null)
        {
            UnityEngine.Object.Destroy(FireBalloon.instance.gameObject);
        }
    }

    private void OnBalloonClicked(GameObject go)
    {
        if (GetPeriod() == ActivityPeriod.Started && FireBalloon.instance != null && FireBalloon.instance.IsCanClick())
        {
            PopupPanelManager.Current.ShowBalloonActivityMainUI();
        }
    }

    /// <summary>
    /// Counted when the won level has ended: the balloons of its moves left (the bonus time after
    /// the win) are in the level's count by then.
    /// </summary>
    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus) && LevelController.Current != null)
        {
            _userModel.bombCache += LevelController.Current.levelLog.bombGenerateCountForEventC;
        }
    }

    /// <summary>
    /// The balloons kept since the last map visit go into the score (a negative cache takes it
    /// down, never below 0), the rivals move on and the rank is worked out again; rivals still
    /// unnamed are named by the server.
    /// </summary>
    protected override void OnMapSceneShown(MapType mapType)
    {
        AskRobots();
        CountBombCache();
    }

    private void CountBombCache()
    {
        if (ActivityManager.IsStarted2TimeUp(GetPeriod()))
        {
            _userModel.playerScore = Math.Max(0, _userModel.playerScore + _userModel.bombCache);
            _userModel.bombCache = 0;
            _userModel.RefreshRankList();
        }
    }

    /// <summary>
    /// When the time is up, on the main map: the award of the rank reached is paid (in the awards
    /// box), once; the event closes after it.
    /// </summary>
    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMainMapScene() && GetStatus() == ActivityStatus.Normal
            && _userModel.timeLeft <= 0 && !_userModel.hasGotFinalAwards)
        {
            CountBombCache();
            _userModel.hasGotFinalAwards = true;
            BalloonActivityConfig.RankAward award = _userModel.playerScore > 0 ? BalloonActivityConfig.Current.GetRankAward(_userModel.curRank) : null;
            if (award != null && award.awards.Count > 0 && PopupPanelManager.Current != null)
            {
                List<SystemAwardItem> awards = new List<SystemAwardItem>();
                foreach (SystemAwardItem item in award.awards)
                {
                    SystemAwardItem copy = new SystemAwardItem(item.type, item.subType, item.num);
                    copy.trackSource = TrackGotSource.BalloonActivity;
                    awards.Add(copy);
                }
                PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(awards,
                    RewardBoxSourceType.BalloonActivity, null, "Balloon_Reward_Text", true, "Balloon_Title"));
                return true;
            }
        }
        return false;
    }

    public void OnGetEventCRobotsInfoResult(List<MTJSONObject> data)
    {
        // The rivals are named once; later answers are ignored.
        if (_userModel.hasGotNPCHeadIconsAndNames || data == null || _userModel.npcs.Count == 0)
        {
            return;
        }
        _userModel.SetNPCHeadIconsAndNames(data);
        UpdatePeriod();
        RefreshResidentElements();
    }

    protected override void ShowOpeningPopup()
    {
        PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
    }

    protected override bool GetIsCanClose()
    {
        // The event may close once it has ended and its award step has run.
        return _userModel.timeLeft <= 0 && _userModel.hasGotFinalAwards;
    }

    /// <summary>
    /// Runs after the event has closed (see ClosedActivityMail).
    /// </summary>
    public static void DelayOption()
    {
        ClosedActivityMail.CopySentFlag(ActivityType.DailyEvent_Balloon_A);
    }
}
