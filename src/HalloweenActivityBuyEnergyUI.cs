/*
 * Popup for buying Halloween activity energy. On show, it reads the Halloween user model, shows
 * either the out-of-energy or the has-energy view, and lights one energy icon per point left.
 * While energy is zero, Update counts down to recovery. Buy spends diamonds to refill energy to
 * the maximum, flies one icon per point and hides the panel, or opens the diamond shop when cash
 * is short. Each close path sends its own action code to tracking.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;
public class HalloweenActivityBuyEnergyUI : PopupPanel
{
	public GameObject outOfEnergy;
    public GameObject hasEnergy;
    public SkeletonGraphic[] energies;

    public Text timeLabel;
	public Text priceLabel;

	public FlyProp flyProp;

	HalloweenActivityUserModel _userModel;

	/// <summary>
	/// -1 forces the countdown label to be written on the first Update after each showing.
	/// </summary>
	int _lastSec = -1;

	public static HalloweenActivityBuyEnergyUI instance{ get; private set;}
	protected override void Awake ()
	{
		base.Awake ();
		instance = this;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		instance = null;
	}

	protected override void OnShowEffectStart ()
	{
		base.OnShowEffectStart ();
		_lastSec = -1;
		_userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel> (ActivityType.Halloween_Event_A);
		if (_userModel != null) {
			outOfEnergy.SetActive (_userModel.energyLeft == 0);
            hasEnergy.SetActive(_userModel.energyLeft > 0);
            if (_userModel.energyLeft > 0)
            {
                for (int i = 0, count = energies.Length; i < count; i++)
                {
                    // Icon i lights when energy covers it, e.g. 2 energy lights icons 0 and 1 and
                    // leaves the rest at still_0.
                    if(_userModel.energyLeft >= i + 1) {
                        energies[i].AnimationState.SetAnimation(0, "still_1", false);
                    } else {
                        energies[i].AnimationState.SetAnimation(0, "still_0", false);
                    }
                }
            }
		}
		priceLabel.text = HalloweenActivityConfig.Current.energyPrice.ToString ();

		Tracker.Instance.TrackHalloweenAttemptsPanel(QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity),"0");
	}

	void Update ()
	{
		if (_userModel == null) {
			ClosePanel ();
			return;
		}

		if (_userModel.energyLeft == 0) {
			// Seconds left = recovery length minus the time elapsed since recovery began, e.g. 600
			// - 150 = 450; a negative result leaves the label unchanged.
			int sec = HalloweenActivityConfig.Current.energyRecoverSec - (int)(_userModel.lastRefreshTime - _userModel.energyRecoverStartTime);
			if (sec >= 0 && _lastSec != sec) {
				timeLabel.text = UserInfo.FormatUnlimitedTime (sec);
				_lastSec = sec;
			}
		} else {
			//	体力恢复后自动关闭
			if (!hasEnergy.activeSelf) {
				// The view was built while energy was zero and energy is now positive, so the
				// panel closes.
				ClosePanel ();
			}
		}
	}

	public void Buy ()
	{
		// A purchase happens only at zero energy; otherwise the button does nothing.
		if (_userModel.energyLeft == 0) {
			UserModel userModel = QuabeRex.Singleton<GameManager>.Instance.User;
			int price = HalloweenActivityConfig.Current.energyPrice;
			//	钻石不足时弹出钻石不足购买框
			if (price > userModel.Cash) {
                PopupPanelManager.Current.ShowDiamondShopBox (new DiamondShopBoxInfo (PaySourceVia.HalloweenActivityBuyEnergyBox));
			} else {
				//	否则消耗钻石购买
				userModel.ReduceCash (price, UseCashSourceType.HalloweenActivityEnergyBuy);
				_userModel.energyLeft = HalloweenActivityController.MAX_ENERGY_COUNT;

				//	播放飞体力动画
				StartCoroutine (FlyEnergy ());

				PopupPanelManager.Current.HideHalloweenActivityBuyEnergyUI (this);

				Tracker.Instance.TrackHalloweenGotEnergy (HalloweenActivityController.MAX_ENERGY_COUNT.ToString (), "1", (_userModel.period + 1).ToString ());
			}

			// Recorded as "1" for every attempt at zero energy, whether it bought energy or opened
			// the shop.
			Tracker.Instance.TrackHalloweenAttemptsPanel (QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId (LevelGroupType.HalloweenActivity), "1");
		}
	}

	IEnumerator FlyEnergy ()
	{
		// One fly per energy point, 0.12 s apart; energyLeft is read on each pass, so any later
		// change to it changes how many fly.
		for (int i = 0; i < _userModel.energyLeft; i++) {
			flyProp.Fly ();
			yield return new WaitForSeconds (0.12f);
		}
	}

	public void BackToMainMap ()
	{
		Tracker.Instance.TrackHalloweenAttemptsPanel (QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId (LevelGroupType.HalloweenActivity), "3");
		ClosePanel ();
		QuabeRex.EventManager.ExecuteEvent ("LeaveHalloweenActivityMap");
	}

	public void OnCloseBtnClicked ()
	{
		if (IsHiding ()) {
			return;
		}

		//	关闭时打入打点
		Tracker.Instance.TrackHalloweenAttemptsPanel(QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity),"2");
		ClosePanel ();
	}

	public void ClosePanel ()
	{
		if (IsHiding ()) {
			return;
		}
		PopupPanelManager.Current.HideHalloweenActivityBuyEnergyUI (this);
	}

	/// <summary>
	/// Escape is handled only when the base allows it, closing the panel and reporting true.
	/// </summary>
	public override bool CanEscape ()
	{
		if (!base.CanEscape ()) {
			return false;
		}
		ClosePanel ();
		return true;
	}
}
