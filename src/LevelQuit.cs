/*
 * Quit-confirmation popup: escape and Continue both close it as Close. Quit first lets the
 * activity manager show its own quit confirmation; if it does, the popup closes as Continue, and
 * otherwise the level quit is confirmed and the popup closes as OK.
 */
using UnityEngine;
using QuabeRex;
using MiniJSON;

public class LevelQuit : PopupPanel
{

    public override bool CanEscape()
    {
        // When the base refuses escape, the popup stays open and nothing is done.
        if (!base.CanEscape())
        {
            return false;
        }

        this.OnContinueClick();
        return true;
    }

    public void OnContinueClick()
    {
        PopupPanelManager.Current.HideQuitConfirmBox(this, PopupPanelCloseType.Close);
    }

    public void OnQuitClick()
    {
        // A true result means another confirmation took over, so quitting is skipped for now.
        if(TryShowToastBeforeQuit())
        {
            OnContinueClick();
            return;
        }
        LevelController.Current.ComfirmQuitGame();
        PopupPanelManager.Current.HideQuitConfirmBox(this, PopupPanelCloseType.OK);
    }

    bool TryShowToastBeforeQuit()
    {
        return LevelController.Current.activityManager.TryShowQuitConfirm(LevelQuitSource.QuitWithMove);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }
}
