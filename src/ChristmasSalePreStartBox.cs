/*
 * Shows the countdown before the Christmas sale opens and refreshes it once per second of unscaled
 * time. It hides itself when the countdown reaches zero, on escape, or on the play button. On
 * show, it fills the tip text with the level configured in the sale controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChristmasSalePreStartBox : PopupPanel
{
    public UITextLanguage _tipContent;
    public Text _leftTimeText;
    /// <summary>
    /// Seconds until the next refresh. Starting at 0 makes the first frame refresh immediately.
    /// </summary>
    private float _leftTime = 0.0F;
    
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        PopupPanelManager.Current.HideChristmasSalePreStartUI(this);
        return true;
    }

    void Update()
    {
        if (_leftTime <= 0)
        {
            int leftTime = PromotionChristmas.Instance.GetPreOpenLeftTime();
            if (leftTime <= 0)
            {
                PopupPanelManager.Current.HideChristmasSalePreStartUI(this);
                return;
            }
            _leftTime = 1.0f;
            _leftTimeText.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
        else
        {
            // Unscaled time keeps the countdown moving when the game's time scale is changed or
            // set to zero.
            _leftTime -= Time.unscaledDeltaTime;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (_tipContent != null)
        {
            var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<ChristmasSaleActivityController>(ActivityType.Feature_Christmas_Sale, false);
            if (controller != null)
            {
                _tipContent.arg = controller.GetConfig().Level.ToString();
            }
        }
        Tracker.Instance.TrackChristmasSalPreOpen("1");
    }
    

    public void OnClickPlay()
    {
        PopupPanelManager.Current.HideChristmasSalePreStartUI(this);
        Tracker.Instance.TrackChristmasSalPreOpen("2");
    }
}
