using UnityEngine.UI;

/// <summary>
/// Main box of the beach event (levels of the branch group and their rewards): the wins in a row,
/// the shovels left, the time left; play opens the start box of the group's next level.
/// </summary>
public class BeachActivityMainUI : PopupPanel
{
    public Text timeLabel;
    public Text winLabel;
    public Text energyLabel;

    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        BeachActivityController controller = GetController();
        if (controller == null)
        {
            ClosePanel();
            return;
        }
        winLabel.text = LangConfig.Current.GetLangByKey("BranchLevelEvent_Wins", controller.GetWinCount().ToString());
        energyLabel.text = LangConfig.Current.GetLangByKey("BranchLevelEvent_Shovels", controller.GetCurEnergy(false).ToString());
    }

    void Update()
    {
        BeachActivityController controller = GetController();
        if (controller != null && _lastTimeLeft != controller.GetUserModel().timeLeft)
        {
            _lastTimeLeft = controller.GetUserModel().timeLeft;
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_lastTimeLeft);
        }
    }

    /// <summary>Opens the start box of the group's level for the next win.</summary>
    public void OnPlay()
    {
        BeachActivityController controller = GetController();
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            int level = controller.GetNextLevelId();
            ActivityManager.Instance.AddLevelStatus(LevelGroupType.BeachActivity, level);
            PopupPanelManager.Current.ShowStartBox(level, PopupPanelWayType.Normal, ShowStartBoxReason.otherReason);
        }
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
    }

    private static BeachActivityController GetController()
    {
        return QuabeRex.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent, false);
    }
}
