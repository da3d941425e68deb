using UnityEngine;
using QuabeRex;

public class DeepLinkUploadingUserDataUI : PopupPanel
{
    public override bool CanEscape()
    {
        return true;
    }

    protected override void OnShowEffectStart()
    {
        EventManager.RegisterEvent(DeepLinkUploadUserDataManager.TASK_INVALID, Close);
        EventManager.RegisterEvent(DeepLinkUploadUserDataManager.UPLOAD_SUCCESS, Close);
        // Closes on any outcome; the manager opens the result popups itself.
        EventManager.RegisterEvent(DeepLinkUploadUserDataManager.UPLOAD_FAIL, Close);
        base.OnShowEffectStart();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        // If the upload ended or Clear ran before the show effect ended, no event will arrive to
        // close this panel, so it closes itself.
        if (!DeepLinkUploadUserDataManager.Instance.isUploading)
        {
            Close();
        }
    }

    protected override void OnHideEffectStart()
    {
        EventManager.UnregisterEvent(DeepLinkUploadUserDataManager.TASK_INVALID, Close);
        EventManager.UnregisterEvent(DeepLinkUploadUserDataManager.UPLOAD_SUCCESS, Close);
        EventManager.UnregisterEvent(DeepLinkUploadUserDataManager.UPLOAD_FAIL, Close);
        base.OnHideEffectStart();
    }

    void Close()
    {
        PopupPanelManager.Current.HideBox(this);
    }
}
