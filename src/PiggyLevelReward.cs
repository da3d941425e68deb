/*
 * Reward box that animates a piggy bank after a level win. On show it branches on the stage
 * recorded before the win. Stages 0 and 1 show the saved coin count and queue strike animations,
 * and any other stage shows the full-bank state. Update then runs a small state machine that
 * waits, counts the shown coin number down to zero, and hides it.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PiggyLevelReward : LevelAcitivityRewardBoxBeforeStarAward
{
	private enum GoldChangeState
	{
		Wating,
		Changing,
		Hided
	}

	private const string ANIM_NAME_COIN_FLY_1 = "strike_1";

	private const string ANIM_NAME_COIN_FLY_2 = "strike_2";

	private const string ANIM_NAME_STILL1 = "still_1";

	private const string ANIM_NAME_STILL2 = "still_2";

	private const string ANIM_NAME_FULL = "still_3";

	[SerializeField]
	private GameObject _coinObj;

	[SerializeField]
	private Text _coinText;

	[SerializeField]
	private GameObject _fullObj;

	[SerializeField]
	private SkeletonGraphic _piggyAnim;

	[SerializeField]
	private SkeletonGraphic _coinAnim;

	private float _stateTime;

	private PiggyLevelReward.GoldChangeState _goldState;

	private int _goldCount;

	private float _waitingDelayDefault = 1f;

	private const float BASIC_WAIT_DELAY = 0.55f;

	protected override void SetInitWaitDelay()
	{
		// For stages 0 and 1 this gives 0.55 + 1.2 = 1.75, and for other stages 0.55 + 0.4 = 0.95.
		// The field starts at 1, so a call before OnShowEffectStart gives 1.55.
		this._waitDelay = BASIC_WAIT_DELAY + this._waitingDelayDefault;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		int stageBeforeWin = LevelController.Current.levelLog.stageBeforeWin;
		if (stageBeforeWin == 0)
		{
			this._waitingDelayDefault = 1.2f;
			this._fullObj.SetActive(false);
			this._coinObj.SetActive(true);
			this._goldCount = LevelController.Current.levelLog.piggySaveMoneyCoins;
			this._coinText.text = this._goldCount.ToString();
			SpineUtil.PlayAnim(this._piggyAnim, "still_1", false, 0f);
			// The 0.55 delay argument matches BASIC_WAIT_DELAY and the Wating threshold in Update,
			// so the strike lines up with the countdown start.
			SpineUtil.AddAnim(this._piggyAnim, "strike_1", false, 0.55f);
			SpineUtil.AddAnim(this._piggyAnim, "still_1", false, 0f);
			SpineUtil.PlayAnim(this._coinAnim, "still_1", false, 0f);
			SpineUtil.AddAnim(this._coinAnim, "strike", false, 0.55f);
			SpineUtil.AddAnim(this._coinAnim, "still_0", false, 0f);
		}
		else if (stageBeforeWin == 1)
		{
			this._waitingDelayDefault = 1.2f;
			this._fullObj.SetActive(false);
			this._coinObj.SetActive(true);
			this._goldCount = LevelController.Current.levelLog.piggySaveMoneyCoins;
			this._coinText.text = this._goldCount.ToString();
			SpineUtil.PlayAnim(this._piggyAnim, "still_2", false, 0f);
			SpineUtil.AddAnim(this._piggyAnim, "strike_2", false, 0.55f);
			SpineUtil.AddAnim(this._piggyAnim, "still_2", false, 0f);
			SpineUtil.PlayAnim(this._coinAnim, "still_1", false, 0f);
			SpineUtil.AddAnim(this._coinAnim, "strike", false, 0.55f);
			SpineUtil.AddAnim(this._coinAnim, "still_0", false, 0f);
		}
		else
		{
			// Any stage other than 0 or 1 hides the coin objects and plays the full pose.
			// _goldCount is never set here and stays 0.
			this._waitingDelayDefault = 0.4f;
			SpineUtil.PlayAnim(this._piggyAnim, "still_3", false, 0f);
			this._coinAnim.gameObject.SetActive(false);
			this._coinObj.SetActive(false);
			this._fullObj.SetActive(true);
			UIElementEffectCurveTemplateAction component = this._fullObj.GetComponent<UIElementEffectCurveTemplateAction>();
			if (component != null)
			{
				component.info.delay = 0.7666f;
				component.StartAction(this._fullObj.transform, null);
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		// _stateTime is reset to 0 on each state change, so it measures time spent in the current
		// state.
		this._stateTime += Time.deltaTime;
		switch (this._goldState)
		{
		case PiggyLevelReward.GoldChangeState.Wating:
			if (this._stateTime > 0.55f)
			{
				this._stateTime = 0f;
				this._goldState = PiggyLevelReward.GoldChangeState.Changing;
			}
			break;
		case PiggyLevelReward.GoldChangeState.Changing:
		{
			float countDownDuration = 0.8f;
			if (this._stateTime > countDownDuration)
			{
				// Hided has no case, so after this point Update only advances the timer.
				this._coinText.gameObject.SetActive(false);
				this._stateTime = 0f;
				this._goldState = PiggyLevelReward.GoldChangeState.Hided;
			}
			else
			{
				// The countdown is linear and truncated. With 100 coins at 0.2 s, the text shows
				// (0.6 / 0.8) * 100 = 75.
				this._coinText.text = ((int)((countDownDuration - this._stateTime) / countDownDuration * this._goldCount)).ToString();
			}
			break;
		}
		}
	}
}
