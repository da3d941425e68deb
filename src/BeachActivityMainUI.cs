using UnityEngine.UI;

/// <summary>
/// Main box of the beach event (levels of the branch group and their rewards): the wins in a row,
/// the shovels left, the time left (ActivityPopupPanel's timeLabel); play opens the start box of the group's next level.
/// </summary>
public class BeachActivityMainUI : ActivityPopupPanel
{
    public Text winLabel;
    public Text energyLabel;

    protected override ActivityType GetActivityType()
    {
        return ActivityType.BranchLevelEvent;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        BeachActivityController beach = controller as BeachActivityController;
        if (beach == null)
        {
            ClosePanel();
            return;
        }
        winLabel.text = LangConfig.Current.GetLangByKey("BranchLevelEvent_Wins", beach.GetWinCount().ToString());
        energyLabel.text = LangConfig.Current.GetLangByKey("BranchLevelEvent_Shovels", beach.GetCurEnergy(false).ToString());
    }

    protected override void OnUpdate()
    {
    }

    /// <summary>Opens the start box of the group's level for the next win.</summary>
    public void OnPlay()
    {
        BeachActivityController beach = controller as BeachActivityController;
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
        if (beach != null && beach.GetPeriod() == ActivityPeriod.Started)
        {
            int level = beach.GetNextLevelId();
            ActivityManager.Instance.AddLevelStatus(LevelGroupType.BeachActivity, level);
            PopupPanelManager.Current.ShowStartBox(level, PopupPanelWayType.Normal, ShowStartBoxReason.otherReason);
        }
    }

    protected override void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
    }
}
