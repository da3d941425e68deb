/*
 * Info popup for the piggy bank, with the first target amount in its title. The close button stays
 * disabled until the "strike" spine animation completes. Closing reports to the tracker, hides the
 * panel and, if the panel was opened with trackV4 "YES", reopens the main UI. The popup also
 * closes itself if the SaveMoney_B activity closes while it is showing.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.UI;
using QuabeRex;

public class SaveMoneyActivityInfoUI : PopupPanel 
{
    public Button closeBtn;
    public UITextLanguage titleText;
    public SkeletonGraphic spine;

    private bool _closeOpenMainUI = false;

    public void Close()
    {
        // The IsHiding check keeps a second close, from escape or the activity-close event, from
        // hiding and reopening twice.
        if (!IsHiding() && PopupPanelManager.Current != null)
        {

            Tracker.Instance.TrackPiggyBankinfo("1", QuabeRex.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.SaveMoney_B).GetConfig().Id.ToString());

            PopupPanelManager.Current.HideSaveMoneyInfoUI(this, PopupPanelCloseType.Close);

            if (_closeOpenMainUI)
            {
                PopupPanelManager.Current.ShowSaveMoneyMainUI(PromotionSaveMoney.Instance.Gift,0,"AutoPop", false);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        closeBtn.onClick.AddListener(Close);
    }

    protected override void OnShowEffectStart()
    {
        // trackV4 "YES" means that closing should return to the main UI.
        _closeOpenMainUI = (_popupPanelAnimInfo.trackV4 == "YES");

        // The button is disabled before the show starts, so the popup cannot be closed during the
        // intro.
        closeBtn.enabled = false;
        titleText.arg = SaveMoneyConfig.Instance.staticItem.firstTargetCount.ToString();
        base.OnShowEffectStart();

        // This registration is removed in OnHideEffectStart, so each show and hide pair adds
        // exactly one handler.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        Tracker.Instance.TrackPiggyBankinfo("0", QuabeRex.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.SaveMoney_B).GetConfig().Id.ToString());

        spine.gameObject.SetActive(true);
        SpineUtil.PlayAnim(spine, "strike", false, 0.0f);
        // "still" is queued to loop after the single "strike" play.
        SpineUtil.AddAnim(spine, "still", true, 0.0f);

        // Subscribed when the show finishes and removed when the hide starts, so handlers do not
        // stack across reopenings.
        spine.AnimationState.Complete += SpineComplete;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        // No popup effect is used for any way of showing.
        return PopupEffectType.NONE;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        spine.AnimationState.Complete -= SpineComplete;

        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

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

    private void OnActivityClosed(ActivityType typeValue)
    {
        if (typeValue == ActivityType.SaveMoney_B 
        && gameObject.activeInHierarchy 
        && !IsHiding())
        {
            Close();
        }
    }

    void SpineComplete(TrackEntry trackEntry)
    {
        // Only the "strike" animation re-enables closing. The looping "still" animation does not
        // match.
        if (trackEntry.animation.Name.Contains("strike"))
        {
            closeBtn.enabled = true;
        }
    }
}
