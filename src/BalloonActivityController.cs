using System;
using System.Collections.Generic;
using QuabeRex.Utils;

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

    protected override bool GetIsMapItemsReady()
    {
        return FireBalloon.instance != null;
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus) && LevelController.Current != null)
        {
            _userModel.bombCache += LevelController.Current.levelLog.bombGenerateCountForEventC;
        }
    }

    /// <summary>
    /// The balloons kept since the last map visit go into the score (a negative cache takes it
    /// down, never below 0), and the rank is worked out again.
    /// </summary>
    protected override void OnMapSceneShown(MapType mapType)
    {
        if (_userModel.bombCache != 0 && ActivityManager.IsStarted2TimeUp(GetPeriod()))
        {
            _userModel.playerScore = Math.Max(0, _userModel.playerScore + _userModel.bombCache);
            _userModel.bombCache = 0;
            _userModel.RefreshRankList();
        }
    }

    public void OnGetEventCRobotsInfoResult(List<MTJSONObject> data)
    {
        // Rivals are taken once; later answers are ignored.
        if (_userModel.hasGotNPCHeadIconsAndNames || data == null)
        {
            return;
        }
        _userModel.npcs.Clear();
        _userModel.npcs.AddRange(data);
        _userModel.hasGotNPCHeadIconsAndNames = true;
        _userModel.RefreshRankList();
        UpdatePeriod();
        RefreshResidentElements();
    }

    protected override void ShowOpeningPopup()
    {
        PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.timeLeft <= 0;
    }

    /// <summary>
    /// Runs after the event has closed (see ClosedActivityMail).
    /// </summary>
    public static void DelayOption()
    {
        ClosedActivityMail.CopySentFlag(ActivityType.DailyEvent_Balloon_A);
    }
}
