/*
 * Level-side controller for the toy car racing activity that decides when quitting asks for
 * confirmation and opens that popup.
 */
using UnityEngine;

public class LevelToyCarRacingActivityController : LevelActivityControllerGeneric<ToyCarRacingActivityController>
{
    //------------------------------------override properties--------------
    public override ActivityType activityType
    {
        get { return ActivityType.ToyCarEvent; }
    }

    //------------------------------------override methods------------------
    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        // Confirmation is offered only while an award can still be earned and the quit came from
        // the system back action or from quitting after a failed game. Any other source quits
        // directly.
        if ((CanGetAward())
            && (source == LevelQuitSource.SystemBack || source == LevelQuitSource.GameFailedQuit))
        {
            return true;
        }
        return false;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        var manager = PopupPanelManager.Current;
        if (manager != null)
        {
            manager.ShowToyCarRacingLevelQuitConfirm();
        }
    }
}
