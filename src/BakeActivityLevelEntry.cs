/*
 * Picks the Spine animations for the baking entry on the level screen. At level win, once the
 * baking collection is done, it applies the controller's cake skin and returns the strike and
 * still_2 names. Otherwise it returns in and still_1. A click opens the bake activity main UI.
 */
using System;

public class BakeActivityLevelEntry : LevelActivityEntry<BakeActivityController, BakeActivityUserModel>
{
    public Spine.Unity.SkeletonGraphic cakeSkeleton;

    public override string GetInAniName()
    {
        // With no controller bound, both animation getters return an empty name.
        if (controller == null)
        {
            return String.Empty;
        }

        if (_showPosition == LevelActivityEntriesManager.ShowPosition.LevelWin && LevelController.Current.levelLog.BakingEventCollectCompeleted())
        {
            var cakeSkin = controller.GetLevelCakeSkin();
            // An empty skin name only logs an error and keeps the current skin, but in_strike is
            // still returned.
            if (!string.IsNullOrEmpty(cakeSkin))
            {
                cakeSkeleton.Skeleton.SetSkin(cakeSkin);
            }
            else
            {
                MTDebug.LogError("[BakeActivityLevelEntry] 找不到糕点皮肤");
            }
            
            return "in_strike";
        }

        return "in";
    }

    public override string GetStillAniName()
    {
        if (controller == null)
        {
            return String.Empty;
        }
        if (_showPosition == LevelActivityEntriesManager.ShowPosition.LevelWin && LevelController.Current.levelLog.BakingEventCollectCompeleted())
        {
            return "still_2";
        }
        return "still_1";
    }

    protected override void OnClick()
    {
        base.OnClick();
        PopupPanelManager.Current.ShowBakeActivityMainUI(false);
    }
}
