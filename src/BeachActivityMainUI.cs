using UnityEngine.UI;

/// <summary>
/// Main box of the beach event (levels of the branch group and their rewards): the wins in a row,
/// the shovels left, the time left (ActivityPopupPanel's timeLabel); play goes to the beach map, and
/// there opens the start box of the group's next level (with no shovel left, the box to buy some).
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

    /// <summary>On the home map, to the beach map; on it, the start box of the group's level for the next win.</summary>
    public void OnPlay()
    {
        BeachActivityController beach = controller as BeachActivityController;
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
        if (beach != null && beach.GetPeriod() == ActivityPeriod.Started)
        {
            if (GameManager.Instance.User.CurrentMap != MapType.BeachParty)
            {
                beach.EnterBeachMap();
            }
            else if (beach.GetCurEnergy(false) == 0)
            {
                PopupPanelManager.Current.ShowBeachActivityBuyEnergyUI();
            }
            else
            {
                int level = beach.GetNextLevelId();
                ActivityManager.Instance.AddLevelStatus(LevelGroupType.BeachActivity, level);
                PopupPanelManager.Current.ShowStartBox(level, PopupPanelWayType.Normal, ShowStartBoxReason.otherReason);
            }
        }
    }

    protected override void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
    }
}
