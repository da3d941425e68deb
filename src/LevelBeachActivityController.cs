/// <summary>
/// Level controller for the beach activity, reporting type BranchLevelEvent. A quit confirmation is
/// offered only while CanGetAward() holds and only for the QuitWithMoveNotShowNormalQuitConfirm and
/// GameFailedQuit sources. ShowQuitConfirm opens the beach box through PopupPanelManager.Current
/// and does nothing when that is null. The two path methods return fixed prefab paths.
/// </summary>
public class LevelBeachActivityController : LevelActivityControllerGeneric<BeachActivityController>
{
    public LevelBeachActivityController()
    {
    }

    // Properties
    public override ActivityType activityType
    {
        get
        {
            return ActivityType.BranchLevelEvent;
        }
    }

    // Methods
    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        if (!this.CanGetAward())
        {
            return false;
        }
        if (source != LevelQuitSource.QuitWithMoveNotShowNormalQuitConfirm && source != LevelQuitSource.GameFailedQuit)
        {
            return false;
        }
        return true;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        PopupPanelManager current = PopupPanelManager.Current;
        if (current != null)
        {
            current.ShowBeachActivityQuitConfirm();
        }
        return;
    }

    public override string GetLevelRewardChrarctorPath()
    {
        return "Assets/Art/AbResources/Activity/BeachPartyEvent/UI_Spine_Tiffany.prefab";
    }

    public override string GetLevelRewardStarPath()
    {
        return "Assets/Art/AbResources/Activity/BeachPartyEvent/SkeletonSandAward.prefab";
    }

}
