/*
 * Shows a message dialog whose buttons run optional callbacks from an AlertInfo and then close the
 * dialog with the Close type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlertInfo
{
    public System.Action onClose;
    public string content = "";
    public System.Action onEnsure;
    public System.Action onCancel;
    public Action escapeEvent;
}

public class Alert : PopupPanel
{
    public Text txtMessage;

    private AlertInfo _alertInfo;

    public override bool CanEscape()
    {
        // The back key closes the alert only when escapeEvent is set, and that callback runs
        // before the hide.
        if (_alertInfo.escapeEvent != null)
        {
            _alertInfo.escapeEvent();
            DefalutAction();
            return true;
        }
        return false;
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
        // The show data must be an AlertInfo. Any other value makes the cast give null, and the
        // next line throws.
        this._alertInfo = this._popupPanelAnimInfo.data as AlertInfo;
        this.txtMessage.text = this._alertInfo.content;
    }

    public void DefalutAction() {
        // The trackV1 value from the show info goes back to the manager when the alert closes.
        PopupPanelManager.Current.HideAlert(this, this._popupPanelAnimInfo.trackV1, PopupPanelCloseType.Close);
    }

    public void onBtEnsure() {
        if (this._alertInfo.onEnsure != null) {
            this._alertInfo.onEnsure();
        }
        this.DefalutAction();
    }

    public void onBtCancel() {
        if (this._alertInfo.onCancel != null) {
            this._alertInfo.onCancel();
        }
        this.DefalutAction();
    }

    public void onBtClose() {
        if (this._alertInfo.onClose != null) {
            this._alertInfo.onClose();
        }
        
        
        this.DefalutAction();
    }
}
