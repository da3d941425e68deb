/*
 * Popup whose confirm enters the bonus cutscene through BonusDataManager and then closes through
 * the task update hide call, which Close also makes on its own.
 */
using DG.Tweening;
using QuabeRex.Actions;
using QuabeRex.Utils;
using RSG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameBonusBox : PopupPanel
{
    public GameBonusBox()
    {

    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Close()
    {
        PopupPanelManager.Current.HideTaskUpdateUI(this, PopupPanelCloseType.Close);
    }

    public void ConfirmEnter()
    {
        BonusDataManager.Instance.CutsceneEnterBonus();
        Close();
    }
}
