/*
 * Level controller for the HappyCooking bake activity that decides when quitting needs a
 * confirmation and shows it through the popup manager.
 */
using System;

using UnityEngine;

using QuabeRex;

using Object = UnityEngine.Object;

public class LevelBakeActivityController : LevelActivityControllerGeneric<BakeActivityController>
{
    public override ActivityType activityType
    {
        get { return ActivityType.HappyCooking; }
    }

    public override bool CanShowQuitConfirmBox( LevelQuitSource source )
    {
        // Confirmation is offered only while an award is obtainable and the quit comes from the UI
        // or a failed-game quit.
        if( !CanGetAward()) return false;
        if (source == LevelQuitSource.UI || source == LevelQuitSource.GameFailedQuit)
            return true;

        return false;
    }

    public override void ShowQuitConfirm( LevelQuitSource source )
    {
        var ppm = PopupPanelManager.Current;
        if( ppm != null )
            ppm.ShowBakeEventLevelQuitConfirm();
    }
}
