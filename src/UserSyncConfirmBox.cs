/// <summary>
/// Asks the player to confirm taking the game server's copy of their data over this device's.
/// </summary>
public class UserSyncConfirmBox : PopupPanel
{
    private UserSyncChooseBox _chooseBox;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _chooseBox = _popupPanelAnimInfo.data as UserSyncChooseBox;
    }

    public void OnConfirm()
    {
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
        _chooseBox.ConfirmChooseServer();
    }

    public void OnCancel()
    {
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnCancel();
        return true;
    }
}
