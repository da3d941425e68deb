/*
 * Preview popup shown before the Valentine sale opens. Awake links the confirm button to Close,
 * fills the description with the opening level, and subscribes to the promotion state-change
 * event; Close hides the panel and unsubscribes. Each frame Update refreshes the pre-open
 * countdown and closes the panel once the countdown reaches zero. A state change to TimeUp also
 * closes it. The show and hide effects each log an event for the first item in the panel data.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class ValentineSaleActivityPreopenUI : PopupPanel
{
    public Button confirmBtn;
    public Text textTimeLeft;
    IGameIapItem _iapItem;

    /// <summary>
    /// Starts at -1 so the first positive countdown value is always drawn.
    /// </summary>
    int _lastTimeLeft = -1;

    public void Close()
    {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionValentine.Instance.PreopenUIType);
        EventManager.UnregisterEvent("PromotionValentine.StateChanged", OnStateChanged);
    }

    protected override void Awake()
    {
        base.Awake();
        confirmBtn.onClick.AddListener(Close);
        // The description label is optional. If it or its UITextLanguage is missing, the opening
        // level is not set.
        Transform time = this.transform.Find("Content/Text/DesText");
        if(time != null)
        {
            UITextLanguage ui = time.GetComponent<UITextLanguage>();
            if(ui != null)
            {
                ui.arg = PromotionValentine.Instance.OpenLevel.ToString();
            }
        }
        EventManager.RegisterEvent("PromotionValentine.StateChanged", OnStateChanged);
    }

    private void Update()
    {
        int timeLeft = PromotionValentine.Instance.GetPreOpenLeftTime();
        if (timeLeft>0)
        {
            if(_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        }
        else
        {
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        IGameIapItem[] array = _popupPanelAnimInfo.data as IGameIapItem[];
        // Needs a non-empty IGameIapItem array as panel data. _iapItem is read again when the hide
        // effect logs.
        _iapItem = array[0];
        Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapId);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapId);
    }
    
    private void OnStateChanged()
    {
        var period = ActivityManager.Instance.GetActivityPeriod(ActivityType.ValentineSale);
        // Only the TimeUp period closes the popup; other state changes are ignored.
        if(period == ActivityPeriod.TimeUp)
        {
            Close();
        }
    }
}
