/*
 * Popup that sends the player to the next level. Escape closes it only when no tutorial is active.
 * The level button hides the box first and then opens the start box for the next level.
 */
using UnityEngine;

public class AddStarBox : PopupPanel
{
    public override bool CanEscape()
    {
        if (!TutorManager.isTutorAct())
        {
            OnClose();
            return true;
        }
        return false;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public void OnLevelButtonClick()
    {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.OK);

        // Stays 0 when the game manager or user is null; otherwise it is one past CurrMaxLevel.
        int lvLv = 0;
        if (QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User != null)
        {
            lvLv = QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel + 1;
        }

        PopupPanelManager.Current.ShowStartBox(lvLv, PopupPanelWayType.Normal, ShowStartBoxReason.fromTask);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.Close);
    }
}
