/*
 * Animates coins flying into a piggy bank on the level-reward screen. Init copies the controller's
 * last money into two counters. _lastGoldOfQuick counts coins launched, and FlyOneGold stops once
 * it reaches MaxCount. LastGoldCount counts coins that have landed. Each coin is a clone of the
 * template that follows a curve with a growing delay. When it lands, it adds its count to
 * LastGoldCount and refreshes the progress bar and pig animation. While landed coins are below the
 * controller's current money, the pig plays a strike. Once they catch up, it moves to a higher
 * pose if one was reached and plays the full effect. Complete lets the parent UILevelReward hide
 * after 1.3 seconds.
 */
using System;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class SaveMoneyActivityLvRewardUI : MonoBehaviour
{
	private int _lastGoldCount;

	public Transform _goldTemplete;

	public Transform _goldTarget;

	private int _lastGoldOfQuick;

	private float _delayTime;

	public Image _progress;

	public Text _progressLable;

	public SkeletonGraphic _pig;

	private const string Ani_Still = "still_{0}";

	private const string Ani_Strick = "strike_{0}";

	private const string Ani_Strick_End = "strike_{0}_{1}";

	public SkeletonGraphic _tapMax;

	private int layer;

	public GameObject _fullText;

	private bool _canQuit;

	private bool _quitting;

	/// <summary>
	/// Vector3.zero means unset. The start point is taken from the first FlyOneGold call, and the
	/// begin argument of later calls is ignored.
	/// </summary>
	private Vector3 _beginPos = Vector3.zero;

	/// <summary>
	/// The progress label's parent moves linearly between these two positions by the fill ratio.
	/// </summary>
	private Vector3 _lableStart = new Vector3(207f, -335f, 0f);

	private Vector3 _lableEnd = new Vector3(234f, 32f, 0f);

	private int _aniIndex = 1;

	private bool _showAnimation = true;

	private SaveMoneyActivityController SaveMoneyController
	{
		get
		{
			return QuabeRex.Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney, false);
		}
	}

	/// <summary>
	/// Reads are clamped to 0..MaxCount, but the stored value is not. It can grow past MaxCount
	/// while reads stay at MaxCount.
	/// </summary>
	private int LastGoldCount
	{
		get
		{
			return Mathf.Clamp(this._lastGoldCount, 0, this.MaxCount);
		}
		set
		{
			this._lastGoldCount = value;
		}
	}

	private int TargetGoldCount
	{
		get
		{
			return Mathf.Clamp(this.SaveMoneyController.GetMoney(), 0, this.MaxCount);
		}
	}

	private int MaxCount
	{
		get
		{
			return SaveMoneyActivityController.MONEY_FULL;
		}
	}

	private bool IsFull
	{
		get
		{
			return this.LastGoldCount >= this.MaxCount;
		}
	}

	public override string ToString()
	{
		return string.Format("[SaveMoneyActivityLvRewardUI: LastGoldCount: {0}    TargetGoldCount: {1}    ]", this.LastGoldCount, this.TargetGoldCount);
	}

	public void Init()
	{
		this.LastGoldCount = this.SaveMoneyController.GetLastMoney();
		this._lastGoldOfQuick = this.SaveMoneyController.GetLastMoney();
		this.UpdateProgress();
		this.InitAnimation();
	}

	public Transform GoldTempleteTransform
	{
		get
		{
			return this._goldTemplete;
		}
	}

	public void FlyOneGold(Transform begin, int count)
	{
		// A call made while the launched total is below MaxCount by less than count still launches
		// a coin, pushing the total past MaxCount. Every later call returns here.
		if (this._lastGoldOfQuick >= this.MaxCount)
		{
			return;
		}
		this._lastGoldOfQuick += count;
		if (this._beginPos == Vector3.zero)
		{
			this._beginPos = base.transform.InverseTransformPoint(begin.position);
		}
		Transform gold = UnityEngine.Object.Instantiate<Transform>(this._goldTemplete, base.transform);
		gold.transform.localPosition = this._beginPos;
		// The delay grows by 0.03 seconds per coin and nothing in this class resets it, so coins
		// leave one after another in order.
		this._delayTime += 0.03f;
		// This fade is timed apart from the curve, 0.6 seconds after the coin's delay. It can run
		// before or after the landing callback.
		gold.gameObject.RunActions(new MTFiniteTimeAction[]
		{
			new MTDelayTime(this._delayTime + 0.6f),
			new MTFadeOut(0.15f)
		});
		this.FlyWithCurveTemplete(gold, this._goldTarget.localPosition, "Savings_jinbi_FlyCurve", "Effects/Particle/Gold/Gold_flying_y", this._delayTime, delegate
		{
			gold.gameObject.RunActions(new MTFiniteTimeAction[]
			{
				new MTFadeOut(0.01f),
				new MTCallFunc(delegate()
				{
					// Runs only after the landing fade, so the bar and pig react when each coin
					// arrives, not when it is launched.
					this.LastGoldCount += count;
					this.UpdateProgress();
					this.UpdateAnimation();
				})
			});
		});
	}

	public void FlyWithCurveTemplete(Transform trans, Vector3 end, string curveName, string particleName, float delayTime, Action callback = null)
	{
		CurveTemplate curveTemplate = AssetUtility.CreateCurveTemplate(curveName);
		curveTemplate.target = trans;
		// The curve is given an offset from the coin's current local position to the target. The
		// coin must already be placed at its start before this call.
		curveTemplate.info.distanceX = end.x - trans.localPosition.x;
		curveTemplate.info.distanceY = end.y - trans.localPosition.y;
		curveTemplate.endCallBack = callback;
		GameObject particle = AssetUtility.InstantiatePrefab(particleName, true, true, true);
		EffectController.TrailRendererBugFix(particle);
		particle.transform.SetParent(trans, false);
		particle.transform.localPosition = Vector3.zero;
		trans.gameObject.SetActive(true);
		curveTemplate.info.path = 0;
		// Each coin gets a random path rate between 0 and 2, so coins launched together do not
		// move in step.
		curveTemplate.info.pathRate = UnityEngine.Random.Range(0f, 2f);
		curveTemplate.info.delay = delayTime;
		// Setting isExecute last starts the curve once its target, distances, path and delay are
		// all set.
		curveTemplate.isExecute = true;
	}

	private void UpdateProgress()
	{
		float goldRatio = 1f * (float)this.LastGoldCount / (float)this.MaxCount;
		// For example, a ratio of 0.5 gives 0.045 + 0.735 × 0.5 = 0.4125. An empty bank shows
		// 0.045, and a full one jumps straight to 1 instead of 0.78.
		this._progress.fillAmount = ((!this.IsFull) ? Mathf.Lerp(0.045f, 0.78f, goldRatio) : 1f);
		this._progressLable.text = this.LastGoldCount.ToString();
		this._progressLable.transform.parent.localPosition = Vector3.Lerp(this._lableStart, this._lableEnd, goldRatio);
	}

	private void InitAnimation()
	{
		this._aniIndex = this.GetAnimationIndex();
		this._pig.AnimationState.SetAnimation(0, string.Format("still_{0}", this._aniIndex), false);
		this.FullTapMaxAnimation(0.4f);
	}

	private void UpdateAnimation()
	{
		if (!this._showAnimation)
		{
			return;
		}
		// TargetGoldCount reads the controller's money fresh each time, clamped to MaxCount.
		if (this.LastGoldCount < this.TargetGoldCount)
		{
			this._pig.AnimationState.SetAnimation(this.layer, string.Format("strike_{0}", this._aniIndex), false);
			// Each strike goes on a new, higher track index, one per coin landed before the count
			// catches up.
			this.layer++;
		}
		else
		{
			// After the count catches up once, later landings change only the progress, not the
			// pig.
			this._showAnimation = false;
			int animationIndex = this.GetAnimationIndex();
			if (animationIndex > this._aniIndex)
			{
				// Always plays the step into the final stage. For example, going from 1 to 3
				// (LastGoldCount 3200) plays strike_2_3, not strike_1_2.
				this._pig.AnimationState.SetAnimation(this.layer, string.Format("strike_{0}_{1}", animationIndex - 1, animationIndex), false);
			}
			this.FullTapMaxAnimation(1f);
		}
	}

	private void FullTapMaxAnimation(float delayTime)
	{
		// Does nothing until the landed count reaches MaxCount. When it runs, it shows the full
		// text, plays the strike after the delay, then returns to still_1 0.7 seconds later.
		if (this.IsFull)
		{
			this._fullText.SetActive(true);
			base.gameObject.RunActions(new MTFiniteTimeAction[]
			{
				new MTDelayTime(delayTime),
				new MTCallFunc(delegate()
				{
					this._tapMax.AnimationState.SetAnimation(0, "strike", false);
				}),
				new MTDelayTime(0.7f),
				new MTCallFunc(delegate()
				{
					this._tapMax.AnimationState.SetAnimation(0, string.Format("still_{0}", 1), false);
				})
			});
		}
	}

	private int GetAnimationIndex()
	{
		// Integer division gives one stage per 1500 coins: 0 and 1499 give 1, 1500 gives 2 and
		// 3000 gives 3. The clamp on LastGoldCount sets the highest stage reachable.
		return this.LastGoldCount / 1500 + 1;
	}

	public void Complete()
	{
		this._canQuit = true;
		this.Hide(1.3f);
	}

	private void Hide(float delayTime = 0f)
	{
		// Hide runs only after Complete and only once. The parent's Hide method is looked up when
		// the action is built, not when it fires, so a UILevelReward must be a parent at that
		// moment.
		if (this._canQuit && !this._quitting)
		{
			this._quitting = true;
			base.gameObject.RunActions(new MTFiniteTimeAction[]
			{
				new MTDelayTime(delayTime),
				new MTCallFunc(new Action(base.transform.GetComponentInParent<UILevelReward>().Hide))
			});
		}
	}
}
