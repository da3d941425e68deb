/*
 * Shows a multi-cell plank that fills as matching elements are collected, then plays a timed
 * opening sequence and flies a copy to the level target. AddTarget counts collections and, when
 * full, clones the plank for the later flight. ShowElimPlankEffect starts a frame-driven state
 * machine: Update advances states by elapsed time, and SetState starts each stage's animation.
 * InitView must run first, because it caches the PlankModel that the other methods read.
 */
using System;
using QuabeRex.Actions;
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine;
using Spine.Unity;

public class PlankView : ItemView
{
	/// <summary>
	/// States run in declared order from PreOpening to End. Update never leaves Init, so nothing
	/// plays until ShowElimPlankEffect sets PreOpening.
	/// </summary>
	public enum State
	{
		Init,
		PreOpening,
		BottomNail,
		Opening,
		Rolling,
		TopNail,
		Border,
		Down,
		End,
	}

	public const string ANIM_NAME_COLLECT = "strike";
	public const string ANIM_NAME_CLICK = "click";
	public const string ANIM_NAME_ELIM = "eliminate";

	/// <summary>
	/// GetTime uses these two constants to scale the roll duration with the plank's height.
	/// </summary>
	private const float FuncParamA = 0.010389f;
	private const float FuncParamB = 0.3585f;

	private const float _dwonWaitTime = 2.33f;

	private const float _downAnimTime = 0.67f;

	private const float _nailStrikeAnimTime = 0.5f;

	private const float _borderDisappearBeforeTime = 0.3f;

	private const float _borderDisappearTime = 0.5f;

	[SerializeField]
	private SkeletonAnimation _rollerAnim;

	[SerializeField]
	private GameObject _rollerAnimObj;

	[Tooltip("滚轴的特效的父物体")]
	[SerializeField]
	private GameObject _rollerEffectObj;

	[Tooltip("滚轴的特效")]
	[SerializeField]
	private GameObject _rollerEffectItem;

	[SerializeField]
	private GameObject _maskObj;

	[SerializeField]
	private GameObject _maskSprite;

	[SerializeField]
	private SkeletonAnimation _targetAnim;

	[SerializeField]
	private PlankGridSlices _gridBk;

	[SerializeField]
	private PlankGridSlices _gridBorder;

	[SerializeField]
	private PlankGridSlices _effect;

	[SerializeField]
	private PlankNailViews _bottomNails;

	[SerializeField]
	private PlankNailViews _topNails;

	/// <summary>
	/// Collections needed; InitView sets it from the model's Capacity.
	/// </summary>
	[HideInInspector]
	public int targetCount;

	[HideInInspector]
	public int currentCount;

	[HideInInspector]
	public bool ReadyToRun;

	private PlankModel _plankModel;
	/// <summary>
	/// Inactive clone made when the plank fills; it is the object that flies to the target.
	/// </summary>
	private GameObject _collectPlank;
	/// <summary>
	/// Seconds since the last SetState, which resets it to zero.
	/// </summary>
	private float _stateTime;
	private State _state;

	public PlankView()
	{
	}

	protected override void InitView()
	{
		// Points the inherited _anim at the target skeleton, so the base ShowAnim calls in this
		// class play on it.
		this._anim = this._targetAnim;

		this.ReadyToRun = false;

		// If the model is not a PlankModel, setup stops before any layout, and methods that read
		// _plankModel cannot work.
		this._plankModel = this.model as PlankModel;
		if (this._plankModel == null) {
			MTDebug.LogError("model 不是一个 正确的 PlankModel");
			return;
		}

		this.targetCount = this._plankModel.Capacity;

		this._gridBk.InitView(this._plankModel);
		this._gridBorder.InitView(this._plankModel);
		this._effect.InitView(this._plankModel);

		this._gridBk.gameObject.SetActive(true);
		this._gridBorder.gameObject.SetActive(true);
		this._effect.gameObject.SetActive(false);
		// 两层钉子
		this._bottomNails.InitView(this._plankModel.colSpan, -0.5f);
		// The nails sit on the half-cell lines below the bottom row and above the top row.
		this._topNails.InitView(this._plankModel.colSpan, this._plankModel.rowSpan - 0.5f);

		ShowTargetSkin();
		// Centres the target skeleton on the plank: colSpan 3 and rowSpan 2 give (1, 0.5), drawn
		// 0.5 in front.
		this._targetAnim.transform.localPosition = new Vector3(0.5f * (this._plankModel.colSpan - 1), 0.5f * (this._plankModel.rowSpan - 1), -0.5f);
		this._targetAnim.AnimationState.Event += this.TargetAnimEvent;

		this._maskSprite.transform.localScale = new Vector3(this._plankModel.colSpan, this._plankModel.rowSpan, 1f);
		// The mask covers the whole plank. Its x is the horizontal centre and its y is the top
		// edge, for example 2.5 when rowSpan is 3.
		this._maskSprite.transform.localPosition = new Vector3(this._plankModel.colSpan*0.5f - 0.5f, this._plankModel.rowSpan - 0.5f ,1f);
		this._rollerAnim.transform.localPosition = new Vector3(-0.4f, -0.6f, 0f);
		InitRollerEffect ();
	}
	/// <summary>
	/// Creates one roller effect per column, the original plus colSpan minus one copies. Positions
	/// are divided by the roller's x scale: with scale 0.5, sx is 2 and copy 1 sits at x 3. The
	/// effects stay hidden until the roller finishes its path.
	/// </summary>
	private void InitRollerEffect(){
		if (this._rollerEffectObj == null || this._rollerEffectItem == null) {
			return;
		}
		var sx = 1f / this._rollerAnim.transform.localScale.x;
		var sy = 1f / this._rollerAnim.transform.localScale.y;
		this._rollerEffectItem.transform.localPosition = new Vector3 (0.5f * sx, 0, 0);
		this._rollerEffectItem.transform.localScale = Vector3.one;
		for (int i = 1; i < this._plankModel.colSpan; ++i) {
			var effectObj = GameObject.Instantiate (this._rollerEffectItem);
			effectObj.transform.parent = this._rollerEffectObj.transform;
			effectObj.transform.localPosition = new Vector3 ((i + 0.5f) * sx, 0, 0);
			effectObj.transform.localScale = Vector3.one;
		}
		this._rollerEffectObj.SetActive (false);
	}

	/// <summary>
	/// On the collect animation's bianzi event, sends the remaining count to the number display, or
	/// an empty label once none remain.
	/// </summary>
	private void TargetAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
	{
		if (trackEntry.animation.name == ANIM_NAME_COLLECT && e.Data.Name == "bianzi") {
			int targetLeft = this.targetCount - this.currentCount;
			QuabeRex.EventManager.ExecuteEvent<int, string, string>("Update_Plank_Num_Display", this._plankModel.Index, this._plankModel.TargetID,
				targetLeft == 0 ? string.Empty : targetLeft.ToString());
		}
	}

	/// <summary>
	/// Picks the target skin from the element type, and for bombs from the subtype. For example,
	/// Jelly with colour value 3 gives brike_3. Any type or subtype not listed keeps the current
	/// skin.
	/// </summary>
	private void ShowTargetSkin()
	{
		string skin = string.Empty;
		switch (this._plankModel.TargetType) {
			case ElementType.Jelly:
				skin = "brike_" + (int)this._plankModel.TargetColor;
				break;
			case ElementType.MarkedJelly:
				skin = "sign";
				break;
			case ElementType.CupCake:
				skin = "Cake";
				break;
			case ElementType.Bomb:
				// 需要显示bomb
				// 炸弹：需要分 功能方向
				if (this._plankModel.TargetSubType == (int)JSZhaDan.E4) {
					skin = "bomb_color";
				} else if (this._plankModel.TargetSubType == (int)JSZhaDan.E1 ||
						   this._plankModel.TargetSubType == (int)JSZhaDan.E2 ||
						   this._plankModel.TargetSubType == (int)JSZhaDan.E9) {
					skin = "bomb_hengshu";
				} else if (this._plankModel.TargetSubType == (int)JSZhaDan.E6) {
					skin = "bomb_cross";
				} else if (this._plankModel.TargetSubType == (int)JSZhaDan.E3) {
					skin = "bomb_square";
				}
				break;
		}
		if (!string.IsNullOrEmpty(skin)) {
			this._targetAnim.Skeleton.SetSkin(skin);
		}
	}

	/// <summary>
	/// Does nothing when the target is zero or already reached. The step that fills the plank marks
	/// the model invincible, sets ReadyToRun and makes one hidden clone with its target icon off.
	/// Every counted call plays the collect animation.
	/// </summary>
	public void AddTarget()
	{
		if (this.targetCount <= 0 || this.currentCount >= this.targetCount) {
			return;
		}

		++this.currentCount;

		if (this.currentCount == this.targetCount) {
			this.model.isInvincible = true;
			this.ReadyToRun = true;

			if (this._collectPlank == null) {
				this._collectPlank = GameObject.Instantiate(this.gameObject);
				if (this._collectPlank != null) {
					this._collectPlank.SetActive(false);

					PlankView plank = this._collectPlank.GetComponent<PlankView>();
					if (plank != null) {
						plank.HideTarget();
					}
				}
			}
		}

		this.ShowCollectElementEffect();
	}

	private void HideTarget()
	{
		if (this._targetAnim != null) {
			this._targetAnim.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the count one short so AddTarget runs its filling step, then clears the label. The
	/// label is cleared even when AddTarget returns early because targetCount is zero.
	/// </summary>
	public void FullCollection()
	{
		this.currentCount = this.targetCount - 1;
		this.AddTarget();
		EventManager.ExecuteEvent<int, string, string>("Update_Plank_Num_Display", this._plankModel.Index, this._plankModel.TargetID, string.Empty);
	}

	public void AdjustZOrder(Grid grid)
	{
		Vector3 pos = this.transform.localPosition;
		// Depth comes from the grid for the model's row and column; only z changes.
		pos.z = grid.GetZOrder(this.model.row, this.model.col);
		this.transform.localPosition = pos;
	}

	/// <summary>
	/// PreOpening and Opening advance on the frame after they are set. BottomNail waits 0.5 s.
	/// Rolling waits GetTime(1) minus 0.5, so a short plank can move on at once. TopNail waits 0.2
	/// s, Border 0.3 s, and Down 3 s before End.
	/// </summary>
	private void Update()
	{
		this._stateTime += Time.deltaTime;
		switch (this._state) {
		case State.PreOpening:
			if (this._stateTime >= 0) {
				this.SetState(State.Opening);
			}
			break;
		case State.Opening:
			if (this._stateTime >= 0) {
				this.SetState(State.BottomNail);
			}
			break;
		case State.BottomNail:
			if (this._stateTime >= _nailStrikeAnimTime) {
				this.SetState(State.Rolling);
			}
			break;
		case State.Rolling:
			if (this._stateTime >= this.GetTime(1) - _nailStrikeAnimTime) {
				this.SetState(State.TopNail);
			}
			break;
		case State.TopNail:
			if (this._stateTime >= _borderDisappearBeforeTime - 0.1f) {
				this.SetState(State.Border);
			}
			break;
		case State.Border:
			if (this._stateTime >= _borderDisappearBeforeTime) {
				this.SetState(State.Down);
			}
			break;
		case State.Down:
			if (this._stateTime >= 3) {
				this.SetState(State.End);
			}
			break;
		}
	}

	public void ShowClickAnim()
	{
		this.ShowAnim(ANIM_NAME_CLICK, false, 0, true);
	}

	/// <summary>
	/// Fails if the base class fails. If the plank never filled, no clone exists, so the plank
	/// itself flies. Both delays are zero: the flier is shown at the plank's position, 0.2 closer
	/// on z, and then sent along curve 0 with a trailing particle effect.
	/// </summary>
	public override bool ShowCollectAnim(int index)
	{
		if (!base.ShowCollectAnim(index)) {
			return false;
		}

		TargetModel tm = LevelController.Current.level.targets[index];
		if (this._collectPlank == null) {
			this._collectPlank = this.gameObject;
		}
		if (this._collectPlank != null) {
			Vector3 flyViewPos = this.transform.position + new Vector3(0, 0, -0.2f);
			float delayTime = 0;
			float waitTime = 0f;
			int curveIndexUsed = 0;

			this._collectPlank.RunActions(
				new MTDelayTime(delayTime),
				new MTCallFunc(() => {
					if (this._collectPlank != null) {
						this._collectPlank.SetActive(true);
						this._collectPlank.transform.position = flyViewPos;
					}
				}),
				new MTDelayTime(waitTime),
				new MTCallFunc(() => {
					if (this._collectPlank != null) {
						EffectController.Current.ItemFlyToTargetByAnimCurve(this._collectPlank, index, false, 0f, curveIndexUsed, null, true, false);
						this.ShowCollectFlyEffect(this._collectPlank, index, curveIndexUsed);
					}
				})
			);

			return true;
		}

		return false;
	}

	/// <summary>
	/// The particle takes the same parent and local position as the flying object, so it starts at
	/// the same spot and follows the same curve index to the target.
	/// </summary>
	protected void ShowCollectFlyEffect(GameObject flyView, int index, int curveIndex)
	{
		string effectPath = "Effects/Particle/target/target_flying2";
		GameObject effectObj = AssetUtility.InstantiatePrefab(effectPath, true, true, true);
		effectObj.transform.SetParent(flyView.transform.parent);
		effectObj.transform.localPosition = flyView.transform.localPosition;
		EffectController.Current.ItemFlyToTargetByAnimCurve(effectObj, index, false, 1f, curveIndex, null, false, true);
	}

	/// <summary>
	/// Resets the stage timer before switching, so Update measures each stage from its own start.
	/// </summary>
	private void SetState(State s)
	{
		this._stateTime = 0.0f;
		this._state = s;
		switch (this._state) {
		case State.PreOpening:
			break;
		case State.Opening:
			EventManager.ExecuteEvent<int, string, string>("Update_Plank_Num_Display", this._plankModel.Index, this._plankModel.TargetID, string.Empty);
			break;
		case State.BottomNail:
			this._bottomNails.PlayElimAnim();
			this.ShowAnim(ANIM_NAME_ELIM, false, 0, true);
			break;
		case State.Rolling:
			this._rollerAnimObj.gameObject.SetActive(true);
			// The roller skin is chosen by plank width, for example J_3 for three columns. It
			// plays in once and then loops go after 0.13 s.
			this._rollerAnim.Skeleton.SetSkin("J_" + this._plankModel.colSpan);
			this._rollerAnim.AnimationName = "in";
			this._rollerAnim.AnimationState.AddAnimation(0, "go", true, 0.13f);

			float flyTime = this.GetTime (1);
			// The roller travels over the plank's rows for GetTime(1) seconds. At the end it plays
			// down on track 1, fades out, and shows the column effects at the effect holder's
			// origin.
			var curveInfo = new AnimCurveInfo(this._rollerAnimObj.gameObject, 0, this._plankModel.rowSpan, this._rollerAnimObj.transform.localScale.x, this._rollerAnimObj.transform.localScale.y, flyTime);
			curveInfo.endCallBack = () => {
				this._rollerAnim.AnimationState.SetAnimation(1, "down", false);
				this._rollerAnimObj.gameObject.RunAction(new MTFadeOut(0.5f));
				this._rollerEffectObj.transform.localPosition = Vector3.zero;
				this._rollerEffectObj.SetActive (true);
			};
			AnimCurveManager.Current.CurveFlyTo(curveInfo, "PlankRollerMoveCurve");

			// 滚轴mask 伴随
			this._maskSprite.transform.localScale = new Vector3 (this._maskSprite.transform.localScale.x, this._maskSprite.transform.localScale.y - 0.4f, 1f);
			// The mask runs on the same curve name with the same duration, so it shrinks in step
			// with the roller. When it ends, the mask and the background grid are hidden.
			var curveInfoMask = new AnimCurveInfo(this._maskSprite, 0, 0, 0, -this._maskSprite.transform.localScale.y, flyTime);
			curveInfoMask.endCallBack = () => {
				this._maskObj.SetActive(false);
				this._gridBk.gameObject.SetActive(false);
			};
			curveInfoMask.startScale = this._maskSprite.transform.localScale;
			AnimCurveManager.Current.CurveFlyTo(curveInfoMask, "PlankRollerMoveCurve");
			break;
		case State.TopNail:
			this._topNails.PlayElimAnim();
			break;
		case State.Border:
			this._effect.gameObject.SetActive(true);
			// Each border piece fades out and tilts 15 degrees over 0.5 s while moving up 0.2 and
			// then down 0.3.
			var downMove = new MTSequence(new MTMoveTo(0.2f, new Vector3(0, 0.2f, 0), false), new MTMoveTo(_borderDisappearBeforeTime, new Vector3(0, -0.3f, 0), false));
			var borderDisappear = new MTSpawn(new MTFadeOut(_borderDisappearTime), new MTRotateTo(_borderDisappearTime, new Vector3(0, 0, 15)), downMove);
			this._gridBorder.RunActions(borderDisappear);
			this._effect.RunActions(borderDisappear);
			break;
		case State.Down:
			break;
		case State.End:
			this.gameObject.SetActive(false);
			break;
		}
	}

	private void ShowCollectElementEffect()
	{
		this.ShowAnim(ANIM_NAME_COLLECT, false, 0, true);
	}

	/// <summary>
	/// Starts the opening sequence and returns its length, the roll time plus 0.67 s. With rowSpan
	/// 2 that is about 0.400 + 0.67 = 1.07 s.
	/// </summary>
	public float ShowElimPlankEffect()
	{
		this.SetState(State.PreOpening);
		SoundManager.Instance.PlaySoundPlanks();
		return GetTime(1) + _downAnimTime;
	}

	/// <summary>
	/// Equals A times rowSpan squared times percent cubed, plus B. For rowSpan 2 and percent 1,
	/// that is 0.010389 × 4 + 0.3585 ≈ 0.4001 s.
	/// </summary>
	private float GetTime(float percent)
	{
		return FuncParamA * percent * (this._plankModel.rowSpan * percent) * (this._plankModel.rowSpan * percent) + FuncParamB;
	}
}
