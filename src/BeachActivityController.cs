using QuabeRex.Utils;

/// <summary>
/// Controller for the beach branch-level event: levels of its own group played in a row with
/// three shovels (attempts). A level started spends a shovel, a win gives it back and counts one
/// more win in a row; spending the last shovel loses the run. The reward stages are reached at
/// REWARD_LEVELS wins.
/// </summary>
public class BeachActivityController : OpeningPopupActivityController
{
    public const int MAX_ENERGY_COUNT = 3;

    /// <summary>Wins in a row at which the reward stages are reached.</summary>
    public static readonly int[] REWARD_LEVELS = new int[] { 3, 7 };

    public const string ENTRY_PATH = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachPartyEntry.prefab";

    private BeachActivityUserModel _userModel = new BeachActivityUserModel();

    /// <summary>Wins in a row when the level in play started; -1 outside a level.</summary>
    public int winCountBeforeLevel = -1;

    private int _energyLeftBeforeLevel = -1;

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "beachpartyevent.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.BranchLevelEvent;
    }

    public override string GetActivityName()
    {
        return "海滩连关活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override string GetEntryPrefabPath { get { return ENTRY_PATH; } }

    public override System.Type GetEntryType { get { return typeof(BeachActivityEntry); } }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    /// <summary>The level of the group for the next win in a row (the last one past the group's end).</summary>
    public override int GetNextLevelId()
    {
        var levels = BeachActivityConfig.Current.GetLevels(GetConfig().LevelGroup);
        if (levels.Count == 0)
        {
            return -1;
        }
        return levels[System.Math.Min(_userModel.winCount, levels.Count - 1)];
    }

    protected override void OnInited()
    {
        winCountBeforeLevel = -1;
        _energyLeftBeforeLevel = -1;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return levelStatus.IsBeachActivityLevel();
    }

    /// <summary>
    /// Shovels left; in a level, the count before the level took its shovel.
    /// </summary>
    public int GetCurEnergy(bool isPlayingLevel)
    {
        if (isPlayingLevel)
        {
            return _energyLeftBeforeLevel;
        }
        return _userModel.energyLeft;
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            winCountBeforeLevel = _userModel.winCount;
            _energyLeftBeforeLevel = _userModel.energyLeft;
            _userModel.energyLeft--;
            if (_userModel.energyLeft <= 0)
            {
                _userModel.energyLeft = 0;
                _userModel.winCount = 0;
            }
        }
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.winCount = winCountBeforeLevel + 1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            if (_userModel.winCount > _userModel.maxWinCount)
            {
                _userModel.maxWinCount = _userModel.winCount;
            }
            for (int i = _userModel.rewardStatus; i < REWARD_LEVELS.Length; i++)
            {
                if (_userModel.winCount >= REWARD_LEVELS[i])
                {
                    _userModel.rewardStatus = i + 1;
                    SendReward(i);
                }
            }
            if (_userModel.rewardStatus >= REWARD_LEVELS.Length)
            {
                _userModel.isCompleted = true;
            }
        }
    }

    /// <summary>Pays the award of a reward stage into the user.</summary>
    private void SendReward(int stage)
    {
        string reward = BeachActivityConfig.Current.GetReward(GetConfig().LevelGroup, stage);
        if (!string.IsNullOrEmpty(reward))
        {
            SystemAwardItem item = new SystemAwardItem(reward, TrackGotSource.BeachActivity);
            GameManager.Instance.User.GetAward(item, TrackGotSource.BeachActivity);
        }
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Leaving without a move gives the shovel and the run back.
            _userModel.winCount = winCountBeforeLevel;
            _userModel.energyLeft = _energyLeftBeforeLevel;
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            winCountBeforeLevel = -1;
            _energyLeftBeforeLevel = -1;
        }
    }

    protected override void ShowOpeningPopup()
    {
        PopupPanelManager.Current.ShowBeachActivityIntroUI();
    }

    /// <summary>The wins in a row so far.</summary>
    public int GetWinCount()
    {
        return _userModel.winCount;
    }

    /// <summary>Goes from the home map to the beach map behind the beach's loading screen (its entry, its main box).</summary>
    public void EnterBeachMap()
    {
        if (GameManager.Instance.User.CurrentMap != MapType.BeachParty)
        {
            LoadingTips.Instance.Show(true, GotoBeachMap, LoadingAnimBase.LoadingAnimType.BeachAnim);
        }
    }

    private void GotoBeachMap()
    {
        HopEnvController.Current.ChangeMap(MapType.BeachParty.ToString(), null, HopEnvStatus.BeachPartyMap, HopEnvController.Current.Status);
    }

    /// <summary>Goes back from the beach map to the map the player came from.</summary>
    public void LeaveBeachMap()
    {
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
        {
            LoadingTips.Instance.Show(true, GotoLastMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
    }

    private void GotoLastMap()
    {
        HopEnvController.Current.ChangeMap(GameManager.Instance.User.LastMap.ToString(), null, HopEnvStatus.Normal, HopEnvStatus.None);
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    /// <summary>Ended while the player is on the beach map: the time-up box, whose OK leaves it (BeachActivityTimeUp).</summary>
    protected override void OnClosed(bool byServer)
    {
        base.OnClosed(byServer);
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowBeachActivityTimeUpUI();
        }
    }

    /// <summary>
    /// Runs after the event has closed (see ClosedActivityMail).
    /// </summary>
    public static void DelayOption()
    {
        ClosedActivityMail.CopySentFlag(ActivityType.BranchLevelEvent);
    }
}
