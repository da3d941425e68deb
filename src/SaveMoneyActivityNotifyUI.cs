/*
 * Shows a small popup stating the first savings target, opened from the main panel's buy button
 * before that target is reached. It tracks "0" when shown and "1" when closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveMoneyActivityNotifyUI : PopupPanel
{
    public Button closeBtn;
    public UITextLanguage notifyText;

    public void Close()
    {

        // IsHiding keeps repeated clicks or escape from tracking and hiding twice.
        if (!IsHiding() && PopupPanelManager.Current != null)
        {
            Tracker.Instance.TrackOppspiggyinfo("1");
            PopupPanelManager.Current.HideSaveMoneyNotifyUI(this, PopupPanelCloseType.Close);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        closeBtn.onClick.AddListener(Close);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // The target count is read from config each time the popup is shown.
        notifyText.arg = SaveMoneyConfig.Instance.staticItem.firstTargetCount.ToString();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        Tracker.Instance.TrackOppspiggyinfo("0");
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        Close();

        return true;
    }
}
