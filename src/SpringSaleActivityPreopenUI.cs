/*
 * Shows a pre-open teaser for the spring sale, with the level that opens it and a countdown to the
 * start. The panel closes itself when the countdown reaches zero, or when PromotionSpring raises
 * its state-changed event and is no longer in pre-open. The event handler is registered when the
 * show effect starts and removed when the hide effect starts, so the two always come as a pair.
 */
using UnityEngine.UI;
using QuabeRex;
using UnityEngine;

public class SpringSaleActivityPreopenUI : PopupPanel
{
    public Text textTimeLeft;
    public UITextLanguage textDesc;
    
    /// <summary>
    /// Starts at -1 so the first countdown value read is always written to the label.
    /// </summary>
    private int _lastTimeLeft = -1;

    
    public void Close()
    {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionSpring.Instance.PreopenUIType);
    }

    protected override void Awake()
    {
        base.Awake();
        // The description's format argument is set once, in Awake, from the promotion's opening
        // level.
        textDesc.arg = PromotionSpring.Instance.OpenLevel.ToString();
    }

    private void Update()
    {
        int currentLeftTime = PromotionSpring.Instance.GetPreOpenLeftTime();
        // A countdown of zero or less closes the panel. Otherwise the label is redrawn only when
        // the value changes.
        if (currentLeftTime > 0)
        {
            if (_lastTimeLeft != currentLeftTime)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, currentLeftTime));
                _lastTimeLeft = currentLeftTime;
            }
        }
        else
        {
            Close();
        }
    }

    private void OnStateChanged()
    {
        // Any state change that leaves pre-open closes the teaser, and the null check keeps this
        // safe if the promotion instance is gone.
        if (PromotionSpring.Instance != null && !PromotionSpring.Instance.IsPreOpen)
        {
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        EventManager.RegisterEvent(PromotionSpring.EVENT_STATE_CHANGED, OnStateChanged);
        Tracking.Tracker.Instance.TrackSpringSalePreopenUI(Tracking.TrackingConst.SpringSale_Preopen_UI_Show_Action);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        EventManager.UnregisterEvent(PromotionSpring.EVENT_STATE_CHANGED, OnStateChanged);
        Tracking.Tracker.Instance.TrackSpringSalePreopenUI(Tracking.TrackingConst.SpringSale_Preopen_UI_Close_Action);
    }
}
