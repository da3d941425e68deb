/*
 * Counts down to the sale opening and shows the level that unlocks it. The popup closes when the
 * countdown reaches zero or when a state-change event finds the sale out of pre-open. The handler
 * is registered on show and removed on hide. Each show and hide tracks the first gift, if there is
 * one.
 */
using UnityEngine;
using QuabeRex;

public class FathersDaySaleActivityPreopenUI : PopupPanel
{
    [SerializeField] private TimeText _textTimeLeft;
    [SerializeField] private UITextLanguage _textDesc;

    protected override void Awake()
    {
        base.Awake();
        // Set once in Awake, so the level text is not refreshed later.
        _textDesc.arg = PromotionBase<PromotionFathersDaySale>.Instance.OpenLevel.ToString();
    }

    void Update()
    {
        int leftTime = PromotionBase<PromotionFathersDaySale>.Instance.GetPreOpenLeftTime();
        if (leftTime > 0)
        {
            _textTimeLeft.SetTime(leftTime);
        }
        else
        {
            Close();
        }
    }

    void OnStateChanged()
    {
        // The null check covers the event arriving when no sale instance exists.
        if (PromotionBase<PromotionFathersDaySale>.Instance != null && !PromotionBase<PromotionFathersDaySale>.Instance.IsPreOpen)
        {
            Close();
        }
    }

    public void Close()
    {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionBase<PromotionFathersDaySale>.Instance.PreopenUIType);
    }

	protected override void OnShowEffectStart()
	{
		SoundManager.Instance.PlaySoundBundle( FathersDaySaleActivityController.UI_SOUND_PATH );
	    base.OnShowEffectStart();
        EventManager.RegisterEvent("PromotionFathersDaySale.StateChanged", OnStateChanged);

        if (PromotionBase<PromotionFathersDaySale>.Instance.AllGift != null && PromotionBase<PromotionFathersDaySale>.Instance.AllGift.Length > 0)
        {
            Tracker.Instance.Track("giftBoxPre", "0", PromotionBase<PromotionFathersDaySale>.Instance.AllGift[0].iapKey, PromotionBase<PromotionFathersDaySale>.Instance.AllGift[0].iapId);
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        // Mirrors the registration in OnShowEffectStart so a hidden panel stops reacting to state
        // changes.
        EventManager.UnregisterEvent("PromotionFathersDaySale.StateChanged", OnStateChanged);

        if (PromotionBase<PromotionFathersDaySale>.Instance.AllGift != null && PromotionBase<PromotionFathersDaySale>.Instance.AllGift.Length > 0)
        {
            // "1" marks the hide and "0" marks the show for the same first gift.
            Tracker.Instance.Track("giftBoxPre", "1", PromotionBase<PromotionFathersDaySale>.Instance.AllGift[0].iapKey, PromotionBase<PromotionFathersDaySale>.Instance.AllGift[0].iapId);
        }
    }
}
