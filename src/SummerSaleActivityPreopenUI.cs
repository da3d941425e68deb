/*
 * Shows a popup that counts down to the summer sale's opening, and closes it when the pre-open
 * time runs out or the activity reaches TimeUp. Awake wires both buttons to Close, puts the
 * opening level into the description text and subscribes to state changes. Close hides the panel
 * and unsubscribes. The show and hide effects each send a tracking event for the IAP item passed
 * in as panel data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class SummerSaleActivityPreopenUI : PopupPanel {

	public Button confirmBtn;
	public Button closeBtn;
	public Text textTimeLeft;

	private IGameIapItem _iapItem;
	private int _lastTimeLeft = -1;


	public void Close() {

		PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionBase<PromotionSummer>.Instance.PreopenUIType);
		EventManager.UnregisterEvent("PromotionSummer.StateChanged", new Action(this.OnStateChanged));
	}


	protected override void Awake() {
		base.Awake();
		confirmBtn.onClick.AddListener(Close);
		closeBtn.onClick.AddListener(Close);

		Transform desText = transform.Find("Content/Text/DesText");
		if (desText != null) {
			UITextLanguage desLang = desText.GetComponent<UITextLanguage>();
			if (desLang != null) {
				desLang.arg = PromotionBase<PromotionSummer>.Instance.OpenLevel.ToString();
			}
		}

		EventManager.RegisterEvent("PromotionSummer.StateChanged", new Action(this.OnStateChanged));
	}


	void Update() {
		int left = PromotionBase<PromotionSummer>.Instance.GetPreOpenLeftTime();
		if (left > 0) {
			// The label is formatted again only when the returned time differs from the last one,
			// so frames with the same value skip the string work.
			if (this._lastTimeLeft != left) {
				textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, left));
				this._lastTimeLeft = left;
			}
		} else {
			this.Close();
		}
	}


	protected override void OnShowEffectStart() {
		base.OnShowEffectStart();
		// Panel data is expected to be an IGameIapItem array whose first element is the tracked
		// item; OnHideEffectStart reads the same field.
		IGameIapItem[] args = _popupPanelAnimInfo.data as IGameIapItem[];
		this._iapItem = args[0];

		// In the giftBoxPre event, "0" marks showing and "1" marks hiding.
		Tracker.Instance.Track("giftBoxPre", "0", this._iapItem.iapKey, this._iapItem.iapId);
	}


	protected override void OnHideEffectStart() {
		base.OnHideEffectStart();
		Tracker.Instance.Track("giftBoxPre", "1", this._iapItem.iapKey, this._iapItem.iapId);
	}


	private void OnStateChanged() {
		ActivityPeriod period = ActivityManager.Instance.GetActivityPeriod(ActivityType.Feature_Summer_Sale);
		if (period == ActivityPeriod.TimeUp) {
			this.Close();
		}
	}
}
