/*
 * A popup that closes itself when escape is pressed, unless a tutorial is running. Its level
 * button closes this popup and any open Christmas shop, then opens the start box for a level
 * chosen from bonus mode or the player's progress.
 */
using UnityEngine;

public class ChristmasAddStar : PopupPanel
{

    public override bool CanEscape()
    {
        if (!TutorManager.isTutorAct())
        {
            OnClose();
            return true;
        }
        else
        {
            return false;
        }

    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public void OnLevelButtonClick()
    {

        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.OK);
        // ChristmasShop.instance is set when the shop's show effect starts and cleared when its
        // hide effect starts, so the shop is closed only while it is up.
        if (ChristmasShop.instance != null)
        {
            PopupPanelManager.Current.HideChristmasShop(ChristmasShop.instance);
        }

        // Bonus mode uses the current bonus level; otherwise the level is the one after the
        // player's highest, e.g. CurrMaxLevel 41 gives 42. If neither source is available the
        // level stays 0.
        int level = 0;
        if (BonusDataManager.Instance != null && BonusDataManager.Instance.isBonus)
        {
            level = BonusDataManager.Instance.BonusLevelStatus.Level;
        }
        else if (QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User != null)
        {
            level = QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel + 1;
        }

        PopupPanelManager.Current.ShowStartBox(level, PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasShopBox, null);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.Close);
    }

}
