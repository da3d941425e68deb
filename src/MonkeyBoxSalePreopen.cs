/*
 * Countdown popup shown before the monkey box sale opens. Awake fills the description with the
 * opening level and wires both buttons to OnClose. Update rewrites the countdown only when its
 * whole-second value changes, and closes the popup once the time reaches zero. Showing and hiding
 * each send a tracking event.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonkeyBoxSalePreopen : PopupPanel
{
    [SerializeField]
    private Text _textTimeLeft;

    [SerializeField]
    private UITextLanguage _desLang;

    [SerializeField]
    private HighLightButton _okButton;

    [SerializeField]
    private HighLightButton _closeButton;

    private int _lastTimeLeft = -1;

    /// <summary>
    /// The IsHiding check stops repeated hide requests, since Update calls this every frame after
    /// the time has run out.
    /// </summary>
    public void OnClose()
    {
        if (!IsHiding())
            PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, this.GetType());
    }

    protected override void Awake()
    {
        base.Awake();
        if(_desLang != null)
        {
            _desLang.arg = PromotionMonkeySaleBox.Instance.OpenLevel.ToString();
            _desLang.Refresh();
        }

        _closeButton.onClick.AddListener(OnClose);
        _okButton.onClick.AddListener(OnClose);
    }

    private void Update()
    {
        int leftTime = PromotionMonkeySaleBox.Instance.GetPreOpenLeftTime();
        if (leftTime > 0)
        {
            if (_lastTimeLeft != leftTime)
            {
                _textTimeLeft.text = UserInfo.FormatUnlimitedTime(leftTime);
                _lastTimeLeft = leftTime;
            }
        }
        else
        {
            OnClose();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        Tracker.Instance.TrackMonkeyBoxSalePreOpenUI("0");
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        Tracker.Instance.TrackMonkeyBoxSalePreOpenUI("1");
    }
}
