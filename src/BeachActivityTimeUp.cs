/*
 * When OK is pressed, leaves the beach map if the branch-level activity controller exists, then
 * hides this time-up popup either way.
 */
using UnityEngine;

public class BeachActivityTimeUp : PopupPanel
{
    public void OnOkClicked()
    {
        var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent, false);
        if(controller!=null)
        {
            controller.LeaveBeachMap();
        }
        PopupPanelManager.Current.HideBeachActivityTimeUpUI(this);
    }
}
