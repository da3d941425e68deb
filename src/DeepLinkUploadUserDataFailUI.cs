/*
 * Popup shown after a failed upload. Try again and Cancel pass to the manager's retry or reset,
 * then hide the panel.
 */
using UnityEngine;
using QuabeRex;

public class DeepLinkUploadUserDataFailUI : PopupPanel
{
    public void OnButtonTryAgainClick()
    {
        DeepLinkUploadUserDataManager.Instance.TryUploadAgain();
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
        // Closes itself on TASK_INVALID only while showing. Unregistering when hiding starts keeps
        // the listener from outliving the panel.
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
