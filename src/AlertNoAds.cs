/*
 * Shows a notice that no video ad is available, closed by its button or the back key.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertNoAds : PopupPanel {
    public override bool CanEscape() {
        if (!base.CanEscape()) return false;
        OnClose();
        return true;
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
    }

    public void OnClose() {
        PopupPanelManager.Current.HideNoVideoAdsBox(this);
    }
}
