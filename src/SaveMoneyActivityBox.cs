/*
 * Popup panel for the savings activity. OnShowEffectStart subscribes to the activity-close event
 * and reads the auto-show flag. If a controller exists, it then fills in the money, time, prices,
 * progress bar, description, buy buttons and pig pose from the controller's state.
 * OnHideEffectStart removes the subscription. Update refreshes the time whenever the model's
 * timeLeft changes, and spins any loading icon that is visible. Buy goes through the controller's
 * BreakSavePot and then the purchase manager, with this panel as the listener. OnPurchaseStarted
 * and OnPurchaseFinished swap the price text for a spinner, lock and unlock the buttons, and keep
 * isBuying set for the whole purchase. Close and Buy do nothing while isBuying is set.
 */
using System;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class SaveMoneyActivityBox : PopupPanel, SolreTraManagerPurchaseListener
{
	public const string LANGUAGE_KEY_DESC1 = "DailyEvent_SaveMoney_Content1";

	public const string LANGUAGE_KEY_DESC2 = "DailyEvent_SaveMoney_Content2";

	public const string PIG_ANIM_STILL_1 = "still_1";

	public const string PIG_ANIM_STILL_2 = "still_2";

	public const string PIG_ANIM_STILL_3 = "still_3";

	public const string PIG_ANIM_STILL_4 = "still_4";

	public const string PIG_ANIM_STILL_5 = "still_5";

	[SerializeField]
	private Text _time;

	[SerializeField]
	private Text _desc;

	[SerializeField]
	private GameObject _buyBlue;

	[SerializeField]
	private Text _buyBlueText;

	[SerializeField]
	private Transform _buyBlueLoading;

	[SerializeField]
	private GameObject _buyNormal;

	[SerializeField]
	private Text _buyNormalText;

	[SerializeField]
	private Transform _buyNormalLoading;

	[SerializeField]
	private SkeletonGraphic _pigAnim;

	[SerializeField]
	private GameObject _fullTip;

	[SerializeField]
	private GameObject _moneyTip;

	[SerializeField]
	private Text _moneyNum;

	[SerializeField]
	private GameObject _progressObj;

	[SerializeField]
	private Image _progressBar;

	/// <summary>
	/// The money tip's y position when progress is full. Lower progress scales it down linearly
	/// from this value.
	/// </summary>
	[SerializeField]
	private float _moneyTipYMax = 370f;

	private bool isAutoShow;

	/// <summary>
	/// Update applies this negated and scaled by deltaTime. With z = 360, a visible loading icon
	/// turns once per second about the negative z axis.
	/// </summary>
	public Vector3 loadingRotateSpeed = new Vector3(0f, 0f, 360f);

	/// <summary>
	/// Looked up again on every access. Update and OnShowEffectStart check it for null before using
	/// it.
	/// </summary>
	private SaveMoneyActivityController controller
	{
		get
		{
			return Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney, false);
		}
	}

	private SaveMoneyActivityUserModel activityUserModel
	{
		get
		{
			return (SaveMoneyActivityUserModel)Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_SaveMoney, false).GetUserModel();
		}
	}

	private IAPItem _iapItem;

	private bool isBuying;

	/// <summary>
	/// Starts at -1 so the first Update that finds a controller writes the time text.
	/// </summary>
	private double _lastTimeLeft = -1.0;

	private void UpdateMoneyProgress()
	{
		// The ratio is capped at 1. For example, money at half of MONEY_FULL gives 0.5, so the bar
		// is half filled and the tip sits at y 185 with the default 370. Money above MONEY_FULL
		// pins both at their maximum.
		float value = Mathf.Min(1f, (float)this.controller.GetMoney() / (float)SaveMoneyActivityController.MONEY_FULL);
		this._progressBar.fillAmount = value;
		RectTransform component = this._moneyTip.GetComponent<RectTransform>();
		component.anchoredPosition = new Vector2(component.anchoredPosition.x, this._moneyTipYMax * value);
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", new Action<ActivityType>(this.OnActivityClosed));
		// The panel's animation data must hold a boxed bool, or this cast throws. The event is
		// already registered at that point.
		this.isAutoShow = (bool)this._popupPanelAnimInfo.data;
		// Returning here still leaves the event registered, so OnHideEffectStart's unregister
		// stays balanced. _iapItem then stays null, and the purchase callbacks ignore every key.
		if (this.controller == null)
		{
			return;
		}
		this._iapItem = IAPConfig.Current.GetIAPItemByKey(SaveMoneyActivityController.IAP_KEY);
		this._moneyNum.text = this.controller.GetMoney().ToString();
		this._time.text = UserInfo.FormatUnlimitedTime((int)this.activityUserModel.timeLeft);
		this._buyNormalText.text = SolreTraManager.Instance.PriceStringOfItem(this._iapItem.iapID);
		this._buyBlueText.text = SolreTraManager.Instance.PriceStringOfItem(this._iapItem.iapID);
		this.UpdateMoneyProgress();
		SaveMoneyState saveMoneyState = this.controller.GetSaveMoneyState();
		// Both Full and ReceiveMininumButNotFull use the normal button; only the state below the
		// minimum uses the blue one. Only Full gets Content2 and the full tip.
		if (saveMoneyState == SaveMoneyState.Full)
		{
			this._desc.text = LangConfig.Current.GetLangByKey("DailyEvent_SaveMoney_Content2", new object[0]);
			this._buyNormal.SetActive(true);
			this._buyBlue.SetActive(false);
			this._fullTip.SetActive(true);
		}
		else if (saveMoneyState == SaveMoneyState.ReceiveMininumButNotFull)
		{
			this._desc.text = LangConfig.Current.GetLangByKey("DailyEvent_SaveMoney_Content1", new object[0]);
			this._buyNormal.SetActive(true);
			this._buyBlue.SetActive(false);
			this._fullTip.SetActive(false);
		}
		else
		{
			this._desc.text = LangConfig.Current.GetLangByKey("DailyEvent_SaveMoney_Content1", new object[0]);
			this._buyNormal.SetActive(false);
			this._buyBlue.SetActive(true);
			this._fullTip.SetActive(false);
		}
		// still_1 is the default and covers state1, since the switch has no case for it.
		string name = "still_1";
		switch (this.controller.GetSaveMoneyPigState())
		{
		case SaveMoneyPigState.state5:
			name = "still_5";
			break;
		case SaveMoneyPigState.state4:
			name = "still_4";
			break;
		case SaveMoneyPigState.state3:
			name = "still_3";
			break;
		case SaveMoneyPigState.state2:
			name = "still_2";
			break;
		}
		this._pigAnim.AnimationState.SetAnimation(0, name, false);
	}

	protected override void OnHideEffectStart()
	{
		EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", new Action<ActivityType>(this.OnActivityClosed));
		base.OnHideEffectStart();
	}

	private void Update()
	{
		// The time text is rewritten whenever the double value changes. The cast truncates it to
		// whole seconds for display.
		if (this.controller != null && this._lastTimeLeft != this.activityUserModel.timeLeft)
		{
			this._time.text = UserInfo.FormatUnlimitedTime((int)this.activityUserModel.timeLeft);
			this._lastTimeLeft = this.activityUserModel.timeLeft;
		}
		// The loading icons are only active between OnPurchaseStarted and OnPurchaseFinished, so
		// they spin only during a purchase.
		if (this._buyNormalLoading != null && this._buyNormalLoading.gameObject.activeSelf)
		{
			this._buyNormalLoading.Rotate(-Time.deltaTime * this.loadingRotateSpeed);
		}
		if (this._buyBlueLoading != null && this._buyBlueLoading.gameObject.activeSelf)
		{
			this._buyBlueLoading.Rotate(-Time.deltaTime * this.loadingRotateSpeed);
		}
	}

	private void OnActivityClosed(ActivityType type)
	{
		// Only hides the panel when it is shown and not already hiding, so a close event during
		// the hide animation does not start a second hide.
		if (type == ActivityType.DailyEvent_SaveMoney && base.gameObject.activeInHierarchy && !base.IsHiding())
		{
			PopupPanelManager.Current.HideSaveMoneyActivityBox(this);
		}
	}

	public void Close()
	{
		if (this.isBuying)
		{
			return;
		}
		// The second argument is 0 when the panel was auto-shown and 1 otherwise. Buy sends the
		// same value with 1 as the first argument.
		Tracker.Instance.TrackPiggyBankPanel(2, (!this.isAutoShow) ? 1 : 0);
		PopupPanelManager.Current.HideSaveMoneyActivityBox(this);
	}

	public void Buy()
	{
		if (this.isBuying)
		{
			return;
		}
		// Set before BreakSavePot so a second tap is ignored. Two of the three callbacks clear the
		// flag. The first callback starts the purchase, and the listener callbacks below then set
		// and clear the flag again.
		this.isBuying = true;
		Tracker.Instance.TrackPiggyBankPanel(1, (!this.isAutoShow) ? 1 : 0);
		this.controller.BreakSavePot(1, delegate
		{
			SolreTraManager.Instance.PurchaseItem(this._iapItem.iapID, PaySourceVia.SaveMoneyActivityBox.ToString(), this, SolreTraResult.None);
		}, delegate
		{
			this.isBuying = false;
		}, delegate
		{
			this.isBuying = false;
		}, null);
	}

	private void SetButtonInteractable(bool interactable)
	{
		// The parameterless GetComponentsInChildren skips inactive objects, so a button hidden at
		// this moment keeps whatever interactable state it had.
		HighLightButton[] componentsInChildren = base.GetComponentsInChildren<HighLightButton>();
		if (componentsInChildren != null)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].interactable = interactable;
			}
		}
	}

	public void OnPurchaseStarted(string key)
	{
		// The listener may be told about other items, so events are filtered by this panel's IAP
		// id.
		if (this._iapItem == null || this._iapItem.iapID != key)
		{
			return;
		}
		this.isBuying = true;
		// Only the button currently shown swaps its price text for the spinner.
		if (this._buyNormal.activeSelf)
		{
			this._buyNormalText.gameObject.SetActive(false);
			this._buyNormalLoading.gameObject.SetActive(true);
		}
		if (this._buyBlue.activeSelf)
		{
			this._buyBlueText.gameObject.SetActive(false);
			this._buyBlueLoading.gameObject.SetActive(true);
		}
		this.SetButtonInteractable(false);
	}

	public void OnPurchaseFinished(string key, SolreTraResult result)
	{
		if (this._iapItem == null || this._iapItem.iapID != key)
		{
			return;
		}
		this.isBuying = false;
		if (this._buyNormal.activeSelf)
		{
			this._buyNormalText.gameObject.SetActive(true);
			this._buyNormalLoading.gameObject.SetActive(false);
		}
		if (this._buyBlue.activeSelf)
		{
			this._buyBlueText.gameObject.SetActive(true);
			this._buyBlueLoading.gameObject.SetActive(false);
		}
		this.SetButtonInteractable(true);
		// A prompt is shown for every result of this item. The panel then closes unless the result
		// is Cancel or Failed. isBuying has already been cleared, so Close is not blocked.
		PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, this._iapItem.iapID, (PurchasePromptBoxInfo.OnExitEvent)null, (object)null));
		if (result != SolreTraResult.Cancel && result != SolreTraResult.Failed)
		{
			this.Close();
		}
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		// Returns true after calling Close even when isBuying makes Close do nothing.
		this.Close();
		return true;
	}
}
