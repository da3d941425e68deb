using System;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Controller for the animal-ball event, the snowball event's sibling: a level started drops the
/// pet ball a level, a won level raises it past the level it started at and scores its balls; the
/// score races a rank list of generated rivals, and the rank pays out when the event ends.
/// </summary>
public class AnimalBallActivityController : ActivityController
{
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventAnimalBall/AnimalBallEntry.prefab";

    private AnimalBallActivityUserModel _userModel = new AnimalBallActivityUserModel();

    /// <summary>
    /// Returns -1 when the event is not running. With isInLevel true it returns the level held
    /// when the current level began, before the start-of-level drop.
    /// </summary>
    public int GetBallLevel(bool isInLevel = true)
    {
        if (GetPeriod() != ActivityPeriod.Started)
        {
            return -1;
        }
        if (isInLevel)
        {
            return _userModel.lastPlayerBallLevel;
        }
        return _userModel.playerBeginBallLevel;
    }

    public int GetBallCount(bool isInLevel)
    {
        int level = GetBallLevel(isInLevel);
        if (level == -1)
        {
            return 0;
        }
        return AnimalBallActivityConfig.Instance.GetBallCount(level);
    }

    public int GetBallCountByLevel(int level)
    {
        return AnimalBallActivityConfig.Instance.GetBallCount(level);
    }

    /// <summary>Score a win at the ball level gives; 0 when the event is not running.</summary>
    public int GetTotalScore(bool isInLevel = true)
    {
        int level = GetBallLevel(isInLevel);
        if (level == -1)
        {
            return 0;
        }
        return AnimalBallActivityConfig.Instance.GetBallTotalScore(level);
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventanimalball.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.AnimalballEvent;
    }

    public override string GetActivityName()
    {
        return "宠物球活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override Type GetEntryType { get { return typeof(AnimalBallActivityEntry); } }

    public override string GetEntryPrefabPath { get { return ICON_PREFAB; } }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    protected override bool GetIsMapItemsReady()
    {
        return true;
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        AnimalBallStaticItem item = AnimalBallActivityConfig.Instance.staticItem;
        if (mapType == MapType.House)
        {
            return item.beginCutScenePath_House;
        }
        if (mapType == MapType.Island)
        {
            return item.beginCutScenePath_Island;
        }
        if (mapType == MapType.Downtown)
        {
            return item.beginCutScenePath_Downtown;
        }
        return null;
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Rivals without names yet get them from the server (55%-85% of them).
        if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames && _userModel.npcs.Count > 0)
        {
            GameServerHelper.Instance.GetEventCRobotsInfo((int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.55f, 0.85f)));
        }
        if (GetPeriod() == ActivityPeriod.Started && GetStatus() == ActivityStatus.Normal && _userModel.npcs.Count > 0)
        {
            _userModel.CheckScoreGrade();
            _userModel.RefreshRankList(false, false);
        }
    }

    protected override void OnStarted()
    {
        _userModel.playerBeginBallLevel = AnimalBallActivityConfig.Instance.staticItem.beginLv;
        _userModel.lastPlayerBallLevel = _userModel.playerBeginBallLevel;
        DailyPassLevelCountUserModel dailyPassCountData = GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>();
        _userModel.playerCategory = AnimalBallActivityConfig.Instance.GetPlayerCategory(dailyPassCountData.DailyPassLevelCount);
        _userModel.PreCreateNpc(_userModel.playerCategory);
        if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames)
        {
            GameServerHelper.Instance.GetEventCRobotsInfo((int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.55f, 0.85f)));
        }
        _userModel.RefreshRankList(true, false);
    }

    /// <summary>
    /// Starting a level drops the ball one level (never below 0) and resets the streak, so quitting
    /// or losing costs a level. A win restores it from the saved values.
    /// </summary>
    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.lastPlayerBallLevel = _userModel.playerBeginBallLevel;
            _userModel.playerBeginBallLevel = Math.Max(0, _userModel.playerBeginBallLevel - 1);
            _userModel.lastStreakCount = _userModel.streakCount;
            _userModel.streakCount = 0;
            _userModel.trackLastStreakCount = _userModel.trackStreakCount;
            _userModel.trackStreakCount = 0;
        }
    }

    /// <summary>The test panel's score: added to the player's score as a won level's is.</summary>
    public void AddCheatPlayerScore(int score)
    {
        _userModel.playerScore += score;
        _userModel.lastAddScoreTime = TimeUtil.GetUTCTimestamp();
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            int score = AnimalBallActivityConfig.Instance.GetBallTotalScore(_userModel.lastPlayerBallLevel);
            _userModel.playerBeginBallLevel = Math.Min(AnimalBallActivityConfig.Instance.staticItem.ballMaxLv, _userModel.lastPlayerBallLevel + 1);
            _userModel.playerScore += score;
            _userModel.lastAddScoreTime = TimeUtil.GetUTCTimestamp();
            _userModel.lastStreakCount++;
            _userModel.streakCount = _userModel.lastStreakCount;
            if (_userModel.streakCount == 1)
            {
                _userModel.roundCount++;
            }
            _userModel.trackLastStreakCount++;
            _userModel.trackStreakCount = _userModel.trackLastStreakCount;
            if (_userModel.trackStreakCount == 1)
            {
                _userModel.trackRoundCount++;
            }
            // A category A player's streak boosts the best rival and starts again.
            if ("A".Equals(_userModel.playerCategory) && _userModel.streakCount >= AnimalBallActivityConfig.Instance.staticItem.streakMax)
            {
                _userModel.AddBuffToBestNpc(AnimalBallActivityConfig.Instance.staticItem.addNpcCategory);
                _userModel.streakCount = 0;
                _userModel.lastStreakCount = 0;
            }
        }
    }

    public void OnGetEventCRobotsInfoResult(System.Collections.Generic.List<MTJSONObject> data)
    {
        // Names are applied only once; later answers are ignored.
        if (_userModel.hasGotNPCHeadIconsAndNames)
        {
            return;
        }
        _userModel.SetNPCHeadIconsAndNames(data);
        UpdatePeriod();
        RefreshResidentElements();
    }

    /// <summary>
    /// On the main map: the result box (mode 4) once time is up and the rank award is unpaid; while
    /// running, the box for a new score grade (1), a rank up (0) or both (2).
    /// </summary>
    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMainMapScene() && GetStatus() == ActivityStatus.Normal && PopupPanelManager.Current != null)
        {
            if (_userModel.timeLeft <= 0 && !_userModel.hasGotOverAwards)
            {
                PopupPanelManager.Current.ShowAnimalBallActivityMainUI(4);
                return true;
            }
            if (_userModel.timeLeft > 0 && GetPeriod() == ActivityPeriod.Started
                && (_userModel.scoreCurGrade != 0 || _userModel.isScoreRankUp))
            {
                int rangType = 1;
                if (_userModel.scoreCurGrade != 0 && _userModel.isScoreRankUp)
                {
                    rangType = 2;
                }
                else if (_userModel.isScoreRankUp)
                {
                    rangType = 0;
                }
                PopupPanelManager.Current.ShowAnimalBallActivityMainUI(rangType);
                return true;
            }
        }
        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        return CheckPlayStartCutscene() != null;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap) && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowAnimalBallActivityTutoUI("0");
        }
    }

    /// <summary>
    /// Grants the award of the final rank once, after time is up (from the result box), and shows
    /// it in the collect view, which pays it.
    /// </summary>
    public void SendAwardsAndOpenGiftView()
    {
        if (_userModel.hasGotOverAwards)
        {
            return;
        }
        System.Collections.Generic.List<SystemAwardItem> items = AnimalBallActivityConfig.Instance.GetLastAwardByRank(_userModel.curRank);
        foreach (SystemAwardItem item in items)
        {
            item.trackSource = TrackGotSource.AnimalBallActivity;
        }
        PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(items,
            RewardBoxSourceType.AnimalBallActivity, null, string.Empty, true, "Animalball_Reward_Title"));
        _userModel.hasGotOverAwards = true;
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.timeLeft <= 0 && _userModel.hasGotOverAwards;
    }
}
