/*
 * Level-side hooks for the Halloween activity. They decide when the custom quit prompt appears,
 * open it through the popup manager, and name the prefabs used for the level reward character and
 * star.
 */
using UnityEngine;
using QuabeRex;
using Spine.Unity;

public class LevelHalloweenActivityController : LevelActivityControllerGeneric<HalloweenActivityController>
{
    public override ActivityType activityType { get { return ActivityType.Halloween_Event_A; } }

    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        // The prompt appears only when an award can still be won and the player is quitting by
        // move or after a failure; every other case returns false.
        if (CanGetAward())
        {
            if (source == LevelQuitSource.QuitWithMoveNotShowNormalQuitConfirm || source == LevelQuitSource.GameFailedQuit)
            {
                return true;
            }
        }
        
        return false;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        PopupPanelManager panelMgr = PopupPanelManager.Current;
        if (panelMgr != null)
        {
            panelMgr.ShowHalloweenPromptQuitLevel();
        }
    }

    public override string GetLevelRewardChrarctorPath()
    {
        return "Assets/Art/AbResources/Activity/HalloweenEvent/UI_Spine_Tiffany.prefab";
    }

    public override string GetLevelRewardStarPath()
    {
        return "Assets/Art/AbResources/Activity/HalloweenEvent/SkeletonHalloweenAward.prefab";
    }
}
