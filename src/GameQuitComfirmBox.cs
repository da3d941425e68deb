/*
 * Asks before quitting: Continue and the back key hide the box, and Quit calls
 * GameManager.QuitGame. The show hook only runs the base behaviour.
 */
using UnityEngine;

public class GameQuitComfirmBox : PopupPanel
{
    public override bool CanEscape()
    {
        if(!base.CanEscape())
            return false;

        OnContinueClick();

        return true;
    }

    public void OnContinueClick()
    {
        PopupPanelManager.Current.HideQuitGameConfirmBox(this);
    }

    public void OnQuitClick()
    {
        GameManager.QuitGame();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }
}
