/*
 * Shop entry for the savings pot. InitSavePot stores the controller and sets the item's look from
 * the pig state and the save state: the pig animation, the bubble text, the money amount and the
 * prices on the live and gray buy buttons. The activityIsOpen getter is read in InitSavePot and on
 * every Update. When the controller's period changes to or from Started, it switches between the
 * live and gray button and caches the new value. Update shows the remaining time, and OnBuy sends
 * the purchase through the controller's BreakSavePot. Update does nothing until InitSavePot has
 * set controller.
 */
using System;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DiamondShopItemSavePot : DiamondShopItem
{
	public Text SpeakBubbleText;

	public Text TimeText;

	public string SpineName1;

	public string SpineName2;

	public string SpineName3;

	public string SpineName4;

	public string SpineName5;

	public string Context1;

	public string Context2;

	private SaveMoneyActivityController controller;

	public GameObject buyButton;

	public GameObject buyButtonGray;

	private Spine.Unity.SkeletonGraphic SpeakBubbleSpine;

	private bool _activityIsOpen;

	/// <summary>
	/// This getter has side effects and reads the period fresh on every call. _activityIsOpen
	/// starts false, so if the activity is not Started on the first read, neither button is touched
	/// and both keep the state they have in the scene.
	/// </summary>
	private bool activityIsOpen
	{
		get
		{
			bool isStarted = this.controller.GetPeriod() == ActivityPeriod.Started;
			if (this._activityIsOpen != isStarted)
			{
				if (isStarted)
				{
					this.buyButton.SetActive(true);
					this.buyButtonGray.SetActive(false);
				}
				else
				{
					this.buyButton.gameObject.SetActive(false);
					this.buyButtonGray.SetActive(true);
				}
				this._activityIsOpen = isStarted;
			}
			return this._activityIsOpen;
		}
	}

	public void InitSavePot(SaveMoneyActivityController saveMoneyActivityController)
	{
		this.controller = saveMoneyActivityController;
		string spineName = string.Empty;
		string context = string.Empty;
		// Expects a child named FullLabel. It is hidden here on every call and shown again only
		// for state5, so reusing the item never leaves it showing by mistake.
		GameObject fullLabel = base.transform.Find("FullLabel").gameObject;
		fullLabel.SetActive(false);
		switch (saveMoneyActivityController.GetSaveMoneyPigState())
		{
		case SaveMoneyPigState.state1:
			spineName = this.SpineName1;
			break;
		case SaveMoneyPigState.state2:
			spineName = this.SpineName2;
			break;
		case SaveMoneyPigState.state3:
			spineName = this.SpineName3;
			break;
		case SaveMoneyPigState.state4:
			spineName = this.SpineName4;
			break;
		case SaveMoneyPigState.state5:
			spineName = this.SpineName5;
			fullLabel.SetActive(true);
			break;
		}
		switch (saveMoneyActivityController.GetSaveMoneyState())
		{
		case SaveMoneyState.NotReachMininum:
			context = this.Context1;
			break;
		case SaveMoneyState.ReceiveMininumButNotFull:
		case SaveMoneyState.Full:
			context = this.Context2;
			break;
		}
		// The pig spine is created only on the first call. Later InitSavePot calls reuse it under
		// PigSpineParent and only replay the animation. The zeroed local transform places it
		// exactly on that parent.
		if (this.SpeakBubbleSpine == null)
		{
			GameObject pigSpineObject = UnityEngine.Object.Instantiate<GameObject>(this.controller.GetPigSpinePrefab());
			this.SpeakBubbleSpine = pigSpineObject.GetComponent<Spine.Unity.SkeletonGraphic>();
			this.SpeakBubbleSpine.transform.SetParent(base.transform.Find("PigSpineParent"));
			this.SpeakBubbleSpine.transform.localScale = Vector3.one;
			this.SpeakBubbleSpine.transform.localPosition = Vector3.zero;
			this.SpeakBubbleSpine.transform.localEulerAngles = Vector3.zero;
		}
		// Plays on track 0 without looping, so the pig stops on the last frame of the chosen pose.
		this.SpeakBubbleSpine.AnimationState.SetAnimation(0, spineName, false);
		this.SpeakBubbleText.text = LangConfig.Current.GetLangByKey(context, new object[0]);
		Text moneyText = base.transform.Find("Num/NumText").GetComponent<Text>();
		moneyText.text = StringUtil.FormatNum(saveMoneyActivityController.GetMoney(), 6);
		// Reading activityIsOpen here also brings the button visibility up to date before the
		// content is picked. Below the minimum, the blue content with its own price is shown;
		// otherwise the plain content is shown.
		if (this.activityIsOpen)
		{
			bool belowMinimum = saveMoneyActivityController.GetSaveMoneyState() == SaveMoneyState.NotReachMininum;
			this.buyButton.transform.Find("Enable/Content").gameObject.SetActive(!belowMinimum);
			this.buyButton.transform.Find("Enable/ContentBlue").gameObject.SetActive(belowMinimum);
			if (belowMinimum)
			{
				Text bluePriceText = this.buyButton.transform.Find("Enable/ContentBlue/Text").GetComponent<Text>();
				bluePriceText.text = SolreTraManager.Instance.PriceStringOfItem(this._iapID);
			}
		}
		// The gray button's price is set whether or not the activity is open, so it is ready if
		// the period later ends.
		Text grayPriceText = this.buyButtonGray.transform.Find("Enable/Content/Text").GetComponent<Text>();
		grayPriceText.text = SolreTraManager.Instance.PriceStringOfItem(this._iapID);
		this.icon.gameObject.SetActive(false);
		this.Text_name.langKeyTail = SaveMoneyActivityController.IAP_KEY;
	}

	/// <summary>
	/// Starts at -1, which the clamped seconds value never equals, so the first Update always
	/// writes the time text.
	/// </summary>
	private int lastFrameLeftTime = -1;

	private void Update()
	{
		if (this.controller == null)
		{
			return;
		}
		if (!this.activityIsOpen)
		{
			return;
		}
		// The model's timeLeft is read each frame and is not written back. For example, 9.5 minus
		// 0.016 gives 9.484, which rounds up to 10, so the label reads 10 until timeLeft reaches 9
		// or less.
		float timeLeft = (float)this.controller.GetUserModel().timeLeft;
		timeLeft -= Time.deltaTime;
		int secondsLeft = Mathf.CeilToInt(timeLeft);
		if (secondsLeft < 0)
		{
			secondsLeft = 0;
		}
		// The text is only reformatted when the whole-second value changes, not on every frame.
		if (secondsLeft != this.lastFrameLeftTime)
		{
			this.TimeText.text = UserInfo.FormatUnlimitedTime(secondsLeft);
			this.lastFrameLeftTime = secondsLeft;
		}
	}

	public override void OnBuy()
	{
		Tracker.Instance.Track("shop", new string[]
		{
			"BuyItem",
			this._paySourceVia.ToString(),
			this._iapID,
			this._iapKey
		});
		// IsBuying is set before BreakSavePot. Two of its callbacks clear it. The first callback
		// starts the store purchase, passing this item as the listener. This call passes 0 where
		// SaveMoneyActivityBox.Buy passes 1.
		DiamondShopBox.IsBuying = true;
		this.controller.BreakSavePot(0, delegate
		{
			SolreTraManager.Instance.PurchaseItem(this._iapID, this._paySourceVia.ToString(), this, SolreTraResult.None);
		}, delegate
		{
			DiamondShopBox.IsBuying = false;
		}, delegate
		{
			DiamondShopBox.IsBuying = false;
		}, null);
	}
}
