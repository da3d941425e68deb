/*
 * Popup that asks whether to upload. Each button passes the choice to
 * DeepLinkUploadUserDataManager and then hides the panel.
 */
using UnityEngine;
using QuabeRex;

public class DeepLinkAskUploadUserDataUI : PopupPanel
{
    public void OnButtonConfirmUploadClick()
    {
        DeepLinkUploadUserDataManager.Instance.ConfirmUpload();
        Close();
    }

    public void OnButtonCancelUploadClick()
    {
        DeepLinkUploadUserDataManager.Instance.CancelUpload();
        Close();
    }

    public override bool CanEscape()
    {
        return true;
    }

    protected override void OnShowEffectStart()
    {
        // While shown, a TASK_INVALID event also closes the panel. The handler is removed when
        // hiding starts, so the listener does not outlive the panel.
        EventManager.RegisterEvent(DeepLinkUploadUserDataManager.TASK_INVALID, Close);
        base.OnShowEffectStart();
    }

    protected override void OnHideEffectStart()
    {
        EventManager.UnregisterEvent(DeepLinkUploadUserDataManager.TASK_INVALID, Close);
        base.OnHideEffectStart();
    }

    void Close()
    {
        PopupPanelManager.Current.HideBox(this);
    }
}
