/*
 * Popup shown after a successful upload. Its OK button calls Clear, ending the session so
 * StartUpload works again, then hides the panel.
 */
using UnityEngine;
using QuabeRex;

public class DeepLinkUploadUserDataSuccessUI : PopupPanel
{
    public override bool CanEscape()
    {
        return true;
    }

    protected override void OnShowEffectStart()
    {
        // TASK_INVALID closes the panel while it is shown; the handler is removed when hiding
        // begins.
        EventManager.RegisterEvent(DeepLinkUploadUserDataManager.TASK_INVALID, Close);
        base.OnShowEffectStart();
    }

    protected override void OnHideEffectStart()
    {
        EventManager.UnregisterEvent(DeepLinkUploadUserDataManager.TASK_INVALID, Close);
        base.OnHideEffectStart();
    }

    public void Close()
    {
        PopupPanelManager.Current.HideBox(this);
    }

    public void OnButtonOKClick()
    {
        DeepLinkUploadUserDataManager.Instance.Clear();
        Close();
    }
}
