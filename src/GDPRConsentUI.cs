/*
 * Shows the consent dialog: it opens the terms and privacy views, records shown and agree actions
 * through Tracker, and hands agreement to GDPRManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPRConsentUI : GDPRUIBase
{
    public void OnButtonServiceClick()
    {
        GDPRManager.instance.serviceUI.OpenView();
    }

    public void OnButtonPrivacyClcik()
    {
        GDPRManager.instance.privacyUI.OpenView();
    }

    public void OnButtonAgreeClcik()
    {
        Tracker.Instance.TrackGDPRConsentUI((int)GDPRConsentUIAction.Agree);
        GDPRManager.instance.OnAgreeConsent();
        CloseView();
    }

    /// <summary>
    /// The Show action is tracked before the base class marks the view as showing.
    /// </summary>
    protected override void OnShowEffectStart()
    {
        Tracker.Instance.TrackGDPRConsentUI((int)GDPRConsentUIAction.Show);
        base.OnShowEffectStart();
    }

    /// <summary>
    /// Escape cannot dismiss this dialog, so only the agree button closes it.
    /// </summary>
    public override bool CanEscape()
    {
        return false;
    }
}
