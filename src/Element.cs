/*
 * Drives the on-screen view of one board element: it picks a Spine skin and animation from the
 * element model's type, color, hp, subtype and trigger countdown, and plays state changes such as
 * falling, dropping, clicks, hints, elimination and collection. InitView sets per-type flags
 * (_animPrefix, the replay-still flags, the z offset) and may attach a secondary inspiration
 * skeleton that repeats ShowAnim and AddAnim calls; OnRecycled tears that overlay down. An hp drop
 * plays a type-specific break animation and defers the base OnHPChange through a tagged delayed
 * action, so later calls can cancel it or run it at once. Collecting builds a flying object at the
 * element's position, plays a show animation after a delay, then sends it along a numbered curve
 * to the target slot with optional particle trails. Jump and shake move the child node through
 * action sequences, and a flag makes each ignore new calls until its sequence ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class Element : ItemView
{
	/// <summary>
	/// The four lawnmower names share this prefix, and ShowElimAnim tests the current animation
	/// name against it to skip its own eliminate animation while a move-into-lawnmower animation is
	/// playing.
	/// </summary>
	public const string ANIM_NAME_MOVE_INTO_PREFIX = "Cart_suck";
	public const string ANIM_NAME_MOVE_INTO_LAWNMOWER_UP = "Cart_suck_s";
	public const string ANIM_NAME_MOVE_INTO_LAWNMOWER_DOWN = "Cart_suck_x";
	public const string ANIM_NAME_MOVE_INTO_LAWNMOWER_LEFT = "Cart_suck_z";
	public const string ANIM_NAME_MOVE_INTO_LAWNMOWER_RIGHT = "Cart_suck_y";
	/// <summary>
	/// Action tags. OnHpChangeTag marks the delayed call to base OnHPChange so StopAction can
	/// cancel it; ActionStillLater marks the delayed UpdateView after a popcorn bucket break. The
	/// values differ, so stopping one leaves the other running.
	/// </summary>
	protected static readonly int OnHpChangeTag = 1024;
	protected static readonly int ActionStillLater = 1023;
	
	/// <summary>
	/// The shared model cast with 'as', so it is null when the model is not an ElementModel.
	/// </summary>
	public ElementModel element
	{
		get
		{
			return _model as ElementModel;
		}
	}
	
	/// <summary>
	/// When set, OnAnimCompleteDelegate returns to the still animation after an animation whose
	/// name contains "dropped" or ends with "click". InitView sets them per element type.
	/// </summary>
	protected bool _needToPlayStillAfterClick = false;
	protected bool _needToPlayStillAfterDrop = false;
	private AlarmClockNumber _clockNumber = null;
	private ElementUmbrellaView _umbrellaView = null;
	/// <summary>
	/// True from the moment OnHPChange schedules the delayed base update until CallBaseOnHPChange
	/// runs it; the Waffle and Umbrella branches read it to learn that an update is still pending.
	/// </summary>
	protected bool _onHpChangeLater = false;
	
	/// <summary>
	/// Overlay skeleton created in InitView only when the model has inspiration; ShowAnim and
	/// AddAnim repeat their animation on it.
	/// </summary>
	private SkeletonAnimation _inspirationAnim = null;
	private GameObject _inspirationObj = null;
	
	/// <summary>
	/// Guards ShowJump against overlapping jumps; cleared when the jump sequence ends.
	/// borningFromContainer, when true, makes ShowJump do nothing.
	/// </summary>
	protected bool _isJumping = false;
	public bool borningFromContainer = false;
	
	public AlarmClockNumber ClockNumber
	{
		get
		{
			// Cached after the first successful lookup; if no child has the component the field
			// stays null and the search repeats on every access.
			if (_clockNumber == null)
			{
				_clockNumber = GetComponentInChildren<AlarmClockNumber>();
			}
			
			return _clockNumber;
		}
	}
	
	/// <summary>
	/// Only created in InitView for Umbrella elements, so it is null for every other type.
	/// </summary>
	public ElementUmbrellaView umbrellaView
	{
		get
		{
			return _umbrellaView;
		}
	}

	private const float _CollectItemTimeCupUp = 0.33333334f;
	private const float _CollectItemTimeCupDown = 0.3333333f;
	private const float _CollectItemTimeCup = 0.5f;
	private const float _CollectItemTimeAddStepUp = 0.16666667f;
	private const float _CollectItemTimeAddStepDown = 0.19999999f;
	private const float _CollectItemTimeAddStep = 0.6333333f;
	private const float _CollectItemTimeBookUp = 0.33333334f;
	private const float _CollectItemTimeBookDown = 0.3333333f;
	private const float _CollectItemTimeBook = 0.53333336f;
	private const float _CollectItemTimeBearUp = 0.16666667f;
	private const float _CollectItemTimeBearDown = 0.19999999f;
	private const float _CollectItemTimeBear = 0.6333333f;
	private const float _CollectItemTimeMiceUp = 0.2f;
	private const float _CollectItemTimeMiceDown = 0.2f;
	private const float _CollectItemTimeMice = 0.43333334f;
	
	/// <summary>
	/// Static lookups: the first set gets a particle burst where collection starts
	/// (ShowCollectEffect), the second a particle trail that follows the flying target
	/// (ShowCollectFlyEffect). Both are filled once in the static constructor.
	/// </summary>
	static HashSet<ElementType> _elemCollectWithEffect = new HashSet<ElementType>();
	static HashSet<ElementType> _elemFlyWithEffect = new HashSet<ElementType>();
	
	static Element()
	{
		_elemCollectWithEffect.Add(ElementType.CupCake);
		_elemCollectWithEffect.Add(ElementType.Waffle);
		_elemCollectWithEffect.Add(ElementType.Climber);
		_elemCollectWithEffect.Add(ElementType.Alternater);
		_elemCollectWithEffect.Add(ElementType.Clock);
		_elemCollectWithEffect.Add(ElementType.CuckooClock);
		_elemCollectWithEffect.Add(ElementType.Statue);
		_elemCollectWithEffect.Add(ElementType.TrainCarriage);
		
		_elemFlyWithEffect.Add(ElementType.CupCake);
		_elemFlyWithEffect.Add(ElementType.Waffle);
		_elemFlyWithEffect.Add(ElementType.Climber);
		_elemFlyWithEffect.Add(ElementType.Alternater);
		_elemFlyWithEffect.Add(ElementType.Button);
		_elemFlyWithEffect.Add(ElementType.Clock);
		_elemFlyWithEffect.Add(ElementType.Umbrella);
		_elemFlyWithEffect.Add(ElementType.Table);
		_elemFlyWithEffect.Add(ElementType.Piano);
		_elemFlyWithEffect.Add(ElementType.CuckooClock);
		_elemFlyWithEffect.Add(ElementType.Door);
		_elemFlyWithEffect.Add(ElementType.Statue);
		_elemFlyWithEffect.Add(ElementType.Telephone);
		_elemFlyWithEffect.Add(ElementType.MarkedJelly);
		_elemFlyWithEffect.Add(ElementType.TrainCarriage);
	}
	
	public Element() : base()
	{
		
	}
	
	/// <summary>
	/// Plays "affected" without resetting to the setup pose, and only while the animation component
	/// is disabled; otherwise it does nothing.
	/// </summary>
	public virtual void PlayAffectedAni()
	{
		if (!anim.enabled)
		{
			ShowAnim("affected", false, 0f, false);
		}
	}
	
	/// <summary>
	/// Lock elements are parented under the grid's Locks holder and every other type under
	/// Elements, then the z order is adjusted for that grid.
	/// </summary>
	public override void UpdateHolder(Grid grid)
	{
		GridHolderType holderType = GridHolderType.Elements;
		if (element.type == ElementType.Lock)
			holderType = GridHolderType.Locks;
		
		grid.GetHolder(holderType).AddChild(this.transform, false);
		this.AdjustZOrder(grid);
	}
	
	/// <summary>
	/// Applies the sorting layer and order only to the inspiration overlay's renderer; the main
	/// skeleton is left as it is.
	/// </summary>
	public void SetChildLayerAndOrder(string layer, int order)
	{
		if (_inspirationAnim != null && _inspirationAnim.gameObject != null)
		{
			Renderer r = _inspirationAnim.gameObject.GetComponentInChildren<Renderer>();
			if (r != null)
			{
				r.sortingLayerName = layer;
				r.sortingOrder = order;
			}
		}
	}
	
	/// <summary>
	/// Clears the shake, jump, z offset and pending-HP state left from any earlier use before the
	/// per-type setup below.
	/// </summary>
	protected override void InitView()
	{
		base.InitView();
		_isElementShaking = false;
		_isJumping = false;
		
		_zOffset = 0;
		_onHpChangeLater = false;
		if (element.hasInspiration)
		{
			// The overlay is parented under the main skeleton's transform with identity local
			// position, scale and rotation so it follows that skeleton; _inspirationAnim is only
			// assigned when both the prefab and anim exist.
			_inspirationObj = AssetUtility.InstantiatePrefab("Level/Elements/SpineInspiration");
			
			if (_inspirationObj != null && anim != null)
			{
				_inspirationObj.transform.SetParent(anim.transform);
				_inspirationObj.transform.localPosition = Vector3.zero;
				_inspirationObj.transform.localScale = Vector3.one;
				_inspirationObj.transform.localRotation = Quaternion.identity;
				
				_inspirationAnim = _inspirationObj.GetComponentInChildren<SkeletonAnimation>();
			}
		}
		
		// Per-type setup. _animPrefix is prepended to the still, falling, dropped, click and
		// eliminate names, e.g. Climber gets "Balloon_" so its still animation becomes
		// "Balloon_still". Umbrella also builds its own umbrellaView from the skeleton and
		// subtype.
		switch (element.type)
		{
		case ElementType.ColorCopier:
			_animPrefix = "Mirror_";
			_needToPlayStillAfterDrop = true;
			break;
			
		case ElementType.CottonCandyCreator:
			// Only this type gets a nonzero z offset here; every other type keeps the 0 set above.
			_zOffset = -0.01f;
			break;
			
		case ElementType.EndlessWell:
			_needToPlayStillAfterClick = true;
			break;
			
		case ElementType.Climber:
			_animPrefix = "Balloon_";
			_needToPlayStillAfterClick = true;
			_needToPlayStillAfterDrop = true;
			break;
			
		case ElementType.CupCake:
			_animPrefix = "Cake_";
			break;
		
		case ElementType.Bomb:
			_animPrefix = "Bomb_";
			_needToPlayStillAfterDrop = true;
			break;
			
		case ElementType.Alternater:
			_animPrefix = "safe_";
			_needToPlayStillAfterClick = true;
			_needToPlayStillAfterDrop = true;
			break;

		case ElementType.MusicNote:
		case ElementType.FireWork:
			_needToPlayStillAfterDrop = true;
			break;
			
		case ElementType.Umbrella:
			_needToPlayStillAfterClick = true;
			_umbrellaView = new ElementUmbrellaView(this.anim, element.subType);
			break;
			
		case ElementType.CuckooClock:
			_needToPlayStillAfterClick = true;
			break;
			
		case ElementType.Lamp:
			// Lamp replays its still animation after a click only in the Halloween skin, matching
			// ShowClickAnim, which plays a click for Lamp only in that skin.
			if (element.levelSkinType == LevelSkinType.Halloween)
			{
				_needToPlayStillAfterClick = true;
			}
			break;
			
		}
	}
	
	/// <summary>
	/// Umbrella's view is reset after initialisation; other types do nothing here.
	/// </summary>
	protected override void PostInitView()
	{
		if (element.type == ElementType.Umbrella)
		{
			umbrellaView.Reset();
		}
	}
	
	/// <summary>
	/// Builds a skin name from the model; when it stays null (unlisted types, Table, Piano, or hp 0
	/// for the hp-based types) SetAnimSkin is not called and the current skin stays. Example: Jelly
	/// with color 2 gives "brick2_0"; a horizontal Bomb made by a rainbow gives "brick0_heng_cai".
	/// </summary>
	protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0.0f)
	{
		string animSkin = null;
		switch (element.type)
		{
		case ElementType.Jelly:
		case ElementType.BakeEventElement:
			if (element.color == ElementColor.MagicMirror)
			{
   				animSkin = "FireworkPillows";
			}
			else
			{
				animSkin = "brick" + (int)element.color + "_0";
			}
			break;
			
		case ElementType.MarkedJelly:
			animSkin = "sign_brick" + (int)element.color + "_1";
			break;
			
		case ElementType.Bomb:
			switch ((BombType)element.subType)
			{
			
			case BombType.Horizontal:
				animSkin = "brick0_heng";
				break;
				
			case BombType.Vertical:
				animSkin = "brick0_shu";
				break;

			case BombType.Square:
				animSkin = "bomb_square";
				break;
			
			case BombType.Color:
				animSkin = "brick_color";
				break;
			
			case BombType.Cross:
				animSkin = "bomb_cross";
				break;

			case BombType.BigBomb2x2:
				// The 2x2 bomb skin carries the current hp, e.g. hp 3 gives "BigBomb2x2_3".
				animSkin = "BigBomb2x2_" + element.hp;
				break;
			}
			
			if (element.isMadeByRainbow)
			{
				animSkin += "_cai";
			}
			
			break;
			
		case ElementType.CupCake:
			if (_model.hp > 0)
			{
				animSkin = "Cake_" + model.hp;
			}
			break;
						
		case ElementType.CuckooClock:
			// Cuckoo clock: hp 2 uses the closed skin, hp 1 the open one; any other hp keeps the
			// current skin.
			if (_model.hp == 2)
			{
				animSkin = "close_2";
			}
			else if (_model.hp == 1)
			{
				animSkin = "open_1";
			}
			break;
			
		case ElementType.Waffle:
			if (_model.hp > 0)
			{
				animSkin = "Waffle" + element.hp;
			}
			break;
			
		// Mice box: while the cell's mouse is moving the skin is left unchanged; otherwise it is
		// hp plus whether the cell holds mice, e.g. hp 2 with mice gives "MiceBox_2_has".
		case ElementType.MiceBox:
			if (_model.hp > 0)
			{
				GridModel gridModel = LevelController.Current.level.currentGrid;
				var cellModel = gridModel.GetCellAt(this.row, this.col);
				if (cellModel.MouseState != MouseState.MouseMoving)
				{
					animSkin = "MiceBox_" + element.hp;
					if (cellModel.HasMice)
					{
						animSkin += "_has";
					}
					else
					{
						animSkin += "_none";
					}
				}
			}
			break;
		
		case ElementType.Treasure:
			if (_model.hp > 0)
			{
				animSkin = "Waffle" + element.hp;
			}
			break;
			
		case ElementType.Clock:
			animSkin = "AlarmClock_" + (int)element.color;
			// Each skin refresh also re-initialises the clock's number display from the subtype.
			ClockNumber.InitNumber(element.subType);
			break;

		case ElementType.Umbrella:
			animSkin = "umbrella_" + element.subType;
			umbrellaView.UpdateView(element.umbrellaColorsGot, element.umbrellaColorsNum);
			break;
		
		case ElementType.Table:
		case ElementType.Piano:
			break;
			
		case ElementType.FireWork:
			// The stage counts up as hp falls: hp 3 gives "candlelabra_0", hp 1 gives
			// "candlelabra_2".
			animSkin = "candlelabra_" + (3 - element.hp);
			break;

		case ElementType.HoneyJar:
			animSkin = "HoneyJar";
			// Subtype 0 or 1 uses the plain "HoneyJar" skin; subtype 2 gives "HoneyJar2".
			if (element.subType > 1)
			{
				animSkin += element.subType;
			}
			break;
			
		case ElementType.JamJar:
			// The branches hold the stage in 0..3: countdown 5 gives "JamJar_0", 1 gives
			// "JamJar_2", -1 gives "JamJar_3".
			if (element.triggerCD > 3)
			{
				animSkin = "JamJar_0";
			}
			else if (element.triggerCD < 0)
			{
				animSkin = "JamJar_3";
			}
			else
			{
				animSkin = "JamJar_" + (3 - element.triggerCD);
			}
			break;
			
		case ElementType.PopcornBucket:
			// Same mapping done by clamping: countdown 3 gives "PopcornBucket_0", countdown 0 or
			// below gives "PopcornBucket_3".
			int popcornBucketTriggerCD = Mathf.Clamp(element.triggerCD, 0, 3);
			animSkin = "PopcornBucket_" + (3 - popcornBucketTriggerCD);
			break;
			
		case ElementType.BubbleNozzle:
			// Unlike the jam jar, both countdown 1 and countdown 0 or below map to stage 2:
			// countdown 3 or more gives "_0", 2 gives "_1", and 1 or less gives "_2".
			if (element.triggerCD >= 3)
			{
				animSkin = "BubbleNozzle_0";
			}
			else if (element.triggerCD <= 0)
			{
				animSkin = "BubbleNozzle_2";
			}
			else
			{
				animSkin = "BubbleNozzle_" + (3 - element.triggerCD);
			}
			break;
			
		case ElementType.CottonCandy:
			animSkin = "CottonCandy";
			break;
			
		case ElementType.Gift:
			animSkin = "Gift_" + (int)element.color;
			break;
		
		case ElementType.FlyMob:
			animSkin = "FlyMob" + (int)element.color;
			break;
		
		case ElementType.Fish:
			animSkin = "clover" + (int)element.color + "_0";
			break;
		
		case ElementType.WaterPot:
			animSkin = "Gift_" + (int)element.color;
			break;
		
		case ElementType.Lock:
			animSkin = "ColorLock_" + (int)element.color;
			break;
		
		case ElementType.AntiqueBox:
			animSkin = "antiquebox_" + element.hp;
			// At hp 1 the suffix depends on whether this cell holds an Antique collection; at hp 0
			// the name is replaced by "antique"; other hp values give e.g. "antiquebox_3".
			if (element.hp == 1)
			{
				GridModel gridModel = LevelController.Current.currGridView.model;
				CellModel cellModel = gridModel.GetCellAt(this.row, this.col);
				if (cellModel.collectionModel != null && cellModel.collectionModel.type == CollectionType.Antique)
				{
					animSkin += "_has";
				}
				else
				{
					animSkin += "_none";
				}
			}
			else if (element.hp == 0)
			{
				animSkin = "antique";
			}
			break;
		
		case ElementType.CottonCandyCreator:
			animSkin = "CottonCandyCreator";
			break;
			
		case ElementType.AddStep:
			animSkin = "AddStep_" + element.subType;
			break;
			
		case ElementType.ColorCopier:
			animSkin = "Mirror";
			break;
			
		case ElementType.Climber:
			animSkin = "Balloon_" + (int)element.color;
			break;
			
		case ElementType.Stone:
			animSkin = "Stone_" + element.hp;
			break;
			
		case ElementType.Alternater:
			// With the "safe_" prefix from InitView, subtype 0 gives "safe_layer1" and 1 gives
			// "safe_layer2"; any other subtype keeps the current skin.
			if (element.subType == 0)
			{
				animSkin = _animPrefix + "layer1";
			}
			else if (element.subType == 1)
			{
				animSkin = _animPrefix + "layer2";
			}
			break;
			
		case ElementType.Mushroom:
			if (element.subType == 0)
			{
				animSkin = "Mushroom_normal";
			}
			else
			{
				animSkin = "Mushroom_little";
			}
			break;
		}
		
		if (animSkin != null)
		{
			SetAnimSkin(animSkin, animName, loop, startTime);
		}
	}
	
	/// <summary>
	/// Base refresh followed by the still animation; the delayed trigger and popcorn callbacks call
	/// this to bring the element back to rest.
	/// </summary>
	public override void UpdateView()
	{
		base.UpdateView();
		ShowStillAnim();
	}
	
	/// <summary>
	/// Jam jar plays "launch", spawns the launch particle at its cell and refreshes after 0.74 s.
	/// Popcorn bucket first cancels any pending ActionStillLater refresh so it cannot cut into
	/// "broken_3_0", then refreshes after 0.87 s. Other types do nothing here.
	/// </summary>
	public void ShowTriggerAnim(CellModel[] triggers, float flyTime)
	{
		if (element.type == ElementType.JamJar)
		{
			ShowAnim("launch");
			
			this.RunActions(
				new MTDelayTime(0.74f),
				new MTCallFunc(
					() => {
						this.UpdateView();
					}
				)
			);
			
			EffectController.Current.ShowEffectAndDestroy(
				"Effects/Particle/jam/jam_launch",
				this._model.row,
				this._model.col,
				0f,
				1.5f,
				1f
				);
		}
		else if (element.type == ElementType.PopcornBucket)
		{
			SoundManager.Instance.PopcornBucketEruption();
			
			this.StopAction(ActionStillLater);
			
			ShowAnim("broken_3_0");
			
			this.RunActions(
				new MTDelayTime(0.87f),
				new MTCallFunc(UpdateView)
			);
		}
	}
	
	public virtual void ShowStillAnim()
	{
		switch (element.type)
		{
		case ElementType.PopcornBucket:
			// A popcorn bucket with countdown left loops "still" only in the Halloween skin and
			// plays it once elsewhere; at countdown 0 or below it loops "still_3".
			if (element.triggerCD > 0)
			{
				if (element.levelSkinType == LevelSkinType.Halloween)
				{
					ShowAnim("still", true);
				}
				else
				{
					ShowAnim("still");
				}
			}
			else
			{
				ShowAnim("still_3", true);
			}
			break;
			
		case ElementType.JamJar:
		case ElementType.BubbleNozzle:
			// Countdown 2 or more loops "still_0", countdown 1 loops "still_2", and 0 or below
			// loops "still_3".
			if (element.triggerCD > 1)
			{
				ShowAnim("still_0", true);
			}
			else if (element.triggerCD > 0)
			{
				ShowAnim("still_2", true);
			}
			else
			{
				ShowAnim("still_3", true);
			}
			break;
			
		case ElementType.FlyMob:
			if (element.hp == 1)
			{
				ShowAnim("stun_A", true);
			}
			else
			{
				// Random.Range with ints excludes 100, so the roll is 0..99 and a non-stunned fly
				// mob plays "idle" on 15 of 100 rolls and "still" otherwise.
				int _rand = UnityEngine.Random.Range(0, 100);
				if (_rand < 15)
				{
					ShowAnim("idle");
				}
				else
				{
					ShowAnim("still");
				}
			}
			break;
		
		case ElementType.Climber:
		case ElementType.Alternater:
		case ElementType.Bomb:
			ShowAnim(_animPrefix + "still", true);
			break;
			
		case ElementType.MiceBox:
			GridModel gridModel = LevelController.Current.currGridView.model;
			CellModel cellModel = gridModel.GetCellAt(element.position);
			// No still animation while the cell's mouse is moving or when the cell lookup returns
			// null.
			if (cellModel != null && cellModel.MouseState != MouseState.MouseMoving)
			{
				ShowAnim("still", false);
			}
			break;
		
		case ElementType.Button:
			ShowAnim("still_" + _model.hp, false);
			break;
		
		case ElementType.Umbrella:
			ShowAnim("still", false, 0f, false);
			break;
			
		case ElementType.ColorCopier:
			// The loop starts at the level controller's TimeCount instead of zero, so its phase
			// follows that counter.
			float animStartTime = LevelController.Current.TimeCount;
			ShowAnim("Mirror_still", true, animStartTime);
			break;
			
		case ElementType.CottonCandyCreator:
		case ElementType.EndlessWell:
		case ElementType.MusicNote:
		case ElementType.Fairy:
		case ElementType.Lollipop:
		case ElementType.FairyDestination:
		case ElementType.FireWork:
			ShowAnim("still", true);
			break;
	
		default:
			ShowAnim("still");
			break;
		}
	}
	
	/// <summary>
	/// After the main skeleton, the overlay plays the same name only when its skeleton data has an
	/// animation of that name; otherwise it keeps its current one. The name is cleared first so
	/// assigning the same name again still restarts it, and Update(startTime) advances it to the
	/// requested start time.
	/// </summary>
	public override void ShowAnim(string animName, bool loop = false, float startTime = 0.0f, bool setUpPose = true)
	{
		base.ShowAnim(animName, loop, startTime, setUpPose);

		if (element != null && element.hasInspiration && _inspirationAnim != null && _inspirationAnim.AnimationState != null && _inspirationAnim.Skeleton != null && _inspirationAnim.Skeleton.Data.FindAnimation(animName) != null)
		{
			_inspirationAnim.AnimationName = null;
			_inspirationAnim.loop = loop;
			if (setUpPose)
			{
				_inspirationAnim.skeleton.SetToSetupPose();	
			}
			_inspirationAnim.AnimationName = animName;
			_inspirationAnim.Update(startTime);
		}

	}
	
	/// <summary>
	/// Queued animations are repeated on the overlay's track 0 under the same existence check as
	/// ShowAnim.
	/// </summary>
	public override void AddAnim(string animName, bool loop = false,float delay = 0)
	{
		base.AddAnim(animName, loop, delay);
		
		if (element != null && element.hasInspiration && _inspirationAnim != null && _inspirationAnim.AnimationState != null && _inspirationAnim.Skeleton != null && _inspirationAnim.Skeleton.Data.FindAnimation(animName) != null)
		{
			_inspirationAnim.state.AddAnimation(0, animName, loop, delay);
		}
	}
	
	/// <summary>
	/// Coroutine: waits, shows the animation, then restarts every child Animator's current state on
	/// layer 0 from normalised time 0.
	/// </summary>
	IEnumerator DelayShowAnim(float time, string anim, bool loop, float startTime)
	{
		yield return new WaitForSeconds(time);
		ShowAnim(anim, loop, startTime);
		var psArray = this.transform.GetComponentsInChildren<Animator>();
		int i;
		for (i = 0; i < psArray.Length; i++) 
		{ 
			var ps = psArray[i];
			ps.Play (ps.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, 0); 
		}
	}

	/// <summary>
	/// Completion callback: returns to the still animation when a replay flag from InitView
	/// matches. Example: a Bomb finishing a "Bomb_dropped..." animation leads to ShowStillAnim
	/// looping "Bomb_still". "dropped" may appear anywhere in the name, while "click" must be the
	/// suffix.
	/// </summary>
	public override void OnAnimCompleteDelegate(Spine.TrackEntry trackEntry)
	{
		bool replay = false;
		if (_needToPlayStillAfterDrop && trackEntry.Animation.Name.IndexOf("dropped") > -1)
		{
			replay = true;
		}
		
		if (_needToPlayStillAfterClick && trackEntry.Animation.Name.EndsWith("click"))
		{
			replay = true;
		}

		
		if (replay)
		{
			ShowStillAnim();
		}
	}

	/// <summary>
	/// Only Bomb uses its prefix for the hint; the result loops with the direction suffix from
	/// GetDirectionalName.
	/// </summary>
	public void ShowHintAnim(Vector2 direction)
	{
		string anim = "hint";
		
		if (element.type == ElementType.Bomb)
		{
			anim = _animPrefix + anim;
		}
		
		ShowAnim(anim + GetDirectionalName(direction), true);
	}
	
	/// <summary>
	/// Vector2 == compares within Unity's tolerance; any direction that is not left, right or down,
	/// including zero, plays "Balloon_fly_up".
	/// </summary>
	public void ShowBubbleMove(Vector2 direction, float startTime = 0.0f)
	{
		if (direction == Vector2.left)
		{
			ShowAnim("Balloon_fly_l", false, startTime);
		}
		else if (direction == Vector2.right)
		{
			ShowAnim("Balloon_fly_r", false, startTime);
		}
		else if (direction == Vector2.down)
		{
			ShowAnim("Balloon_fly_d", false, startTime);
		}
		else
		{
			ShowAnim("Balloon_fly_up", false, startTime);
		}
	}
	
	public void ShowBorderBlockAnim(Vector2 direction)
	{
		ShowAnim("move3" + GetDirectionalName(direction));
	}
	
	public void ShowIdleAnim()
	{
		string anim = "idle";
		switch (element.type)
		{
		case ElementType.Button:
			// Button idle suffix is 5 minus hp: hp 5 gives "idle_0", hp 2 gives "idle_3".
			anim += "_" + (5 - element.hp);
			break;
			
		case ElementType.Jelly:
		case ElementType.MarkedJelly:
		case ElementType.BakeEventElement:
			// The int Range(1, 4) yields 1 to 3, giving e.g. "brick_idle2".
			int idleType = UnityEngine.Random.Range(1, 4);
			anim = "brick_" + anim + idleType;
			break;
		}
		
		ShowAnim(anim);
	}
	
	/// <summary>
	/// An active move uses "move0" with the unmasked directional name, a passive one "move1" with
	/// the masked name. Fly mobs add "B" when stunned at hp 1 and "A" otherwise, e.g. "move0A" plus
	/// the direction.
	/// </summary>
	public void ShowMoveAnim(bool active, Vector2 direction, float startTime = 0.0f)
	{
		string anim = "move1";
		bool isMaskMove = true;
		if (active)
		{
			anim = "move0";
			isMaskMove = false;
		}
		
		if (element.type == ElementType.FlyMob)
		{
			if (element.hp == 1)
			{
				anim += "B";
			}
			else
			{
				anim += "A";
			}
		}
		
		ShowAnim(anim + GetDirectionalName(direction, isMaskMove), false, startTime);
	}
	
	public void ShowCombineAnim(Vector2 direction)
	{
		ShowAnim("move_combination" + GetDirectionalName(direction));
	}
	
	public void ShowFallingAnim(Vector2 direction)
	{
		string anim = string.Empty;
		switch (element.type)
		{
		case ElementType.ColorCopier:
		case ElementType.Climber:
		case ElementType.Alternater:
		case ElementType.CupCake:
			anim = _animPrefix;
			break;
		case ElementType.FireWork:
			// Firework cancels its pending delayed HP update and runs the base update now, before
			// the falling animation is chosen.
			this.StopAction(OnHpChangeTag);
			base.OnHPChange();
			break;
		}
		
		anim += "falling" + GetDirectionalName(direction);
		
		ShowAnim(anim);
	}
	
	/// <summary>
	/// Same as falling except that Bomb also takes its prefix here and Firework has no special
	/// step.
	/// </summary>
	public void ShowDroppedAnim(Vector2 direction)
	{
		string anim = string.Empty;
		switch (element.type)
		{
		case ElementType.ColorCopier:
		case ElementType.Climber:
		case ElementType.Alternater:
		case ElementType.Bomb:
		case ElementType.CupCake:
			anim = _animPrefix;
			break;
		}
		
		anim += "dropped" + GetDirectionalName(direction);
		
		ShowAnim(anim);
	}
	
	public void ShowExplodeColor()
	{
		ShowAnim("explode_color", true);
	}
	
	/// <summary>
	/// Moves the element 0.01 down on z, plays the given animation and calls Hide(0.4f) on the
	/// cached clock number.
	/// </summary>
	public void ShowClockElimAnim(string name)
	{
		QuickChangeZ(-0.01f);
		ShowAnim(name);
		
		_clockNumber.Hide(0.4f);
	}
	
	public void ShowElimAnim()
	{
		string anim = string.Empty;
		
		// move to lawnmower
		if (element.isSupportMoveToLawnmower && this.anim.AnimationName.StartsWith(Element.ANIM_NAME_MOVE_INTO_PREFIX))
		{
			return;
		}
		
		switch (element.type)
		{
		case ElementType.ColorCopier:
		case ElementType.Climber:
		case ElementType.Alternater:
			anim = _animPrefix + "eliminate";
			break;
			
		case ElementType.Waffle:
			// Called after hp falls, so hp + 1 names the stage just lost when hp falls by one: hp
			// 2 gives "Waffle_broken_3".
			anim = "Waffle_broken_" + (_model.hp + 1);
			break;
			
		case ElementType.Table:
		case ElementType.Piano:
			// Table and piano stages are capped at 6: hp 7 also gives "Waffle_broken_6".
			if (model.hp > 5)
			{
				anim = "Waffle_broken_6";
			}
			else
			{
				anim = "Waffle_broken_" + (_model.hp + 1);
			}
			break;
			
		case ElementType.Telephone:
			anim = GetEliminateAnimName();
			break;
			
		case ElementType.CupCake:
			if (_model.hp > 0)
			{
				// E.g. hp 2 gives "Cake_eliminate3_2"; hp 0 gives "Cake_eliminate".
				anim = _animPrefix + string.Empty + "eliminate" + (_model.hp + 1) + "_" + _model.hp;
			}
			else
			{
				anim = _animPrefix + "eliminate";
			}
			break;
			
		default:
			anim = "eliminate";
			break;
		}
		
		ShowAnim(anim);
	}
	
	public void ShowMoveToLawnmowerAnim(Direction lawnDirection)
	{
		if (!this.model.isSupportMoveToLawnmower)
		{
			return;
		}
		
		// Each lawnmower direction plays the constant with the opposite name: Down uses the UP
		// name, Left the RIGHT name, Right the LEFT name and Up the DOWN name. Other directions
		// play nothing.
		switch (lawnDirection)
		{
			case Direction.Down:
				ShowAnim(Element.ANIM_NAME_MOVE_INTO_LAWNMOWER_UP);
				break;
			case Direction.Left:
				ShowAnim(Element.ANIM_NAME_MOVE_INTO_LAWNMOWER_RIGHT);
				break;
			case Direction.Right:
				ShowAnim(Element.ANIM_NAME_MOVE_INTO_LAWNMOWER_LEFT);
				break;
			case Direction.Up:
				ShowAnim(Element.ANIM_NAME_MOVE_INTO_LAWNMOWER_DOWN);
				break;
		}
	}
	
	protected string GetEliminateAnimName()
	{
		// Uses the collect variant while the level still needs more of this element type and
		// color.
		if (LevelController.Current.level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)element.type, element.color) > 0)
		{
			return "eliminate_collect";
		}
		return "eliminate";
	}
	
	public void ShowAntiqueBoxElimAnim()
	{
		// Same has/none test as the skin at hp 1: hp falling 2 to 1 in a cell holding an Antique
		// gives "antiquebox_broken_2_has".
		string anim = "antiquebox_broken_" + (_model.hp + 1);
		if (_model.hp == 1)
		{
			GridModel gridModel = LevelController.Current.currGridView.model;
			CellModel cellModel = gridModel.GetCellAt(this.row, this.col);
			if (cellModel.collectionModel != null && cellModel.collectionModel.type == CollectionType.Antique)
			{
				anim += "_has";
			}
			else
			{
				anim += "_none";
			}
		}
		ShowAnim(anim);
	}

	public void ShowShakeAnim()
	{
		ShowAnim("shake", true);
	}
	
	public void ShowGroup()
	{
		ShowAnim("group", false);
	}
	
	public void ShowBombAnim()
	{
		ShowAnim("bomb");
		
		// Bomb queues a looping "Bomb_still" after "bomb" so it goes back to idle; other types
		// stay on the last frame of "bomb".
		if (element.type == ElementType.Bomb)
		{
			AddAnim("Bomb_still", true);
		}
	}
	
	public void ShowSecondrySquare()
	{
		ShowAnim("explode_square_2", true);
	}
	
	public void ShowMouseMoveAnim(string suffix)
	{
		// Cancels the pending delayed HP update before the mouse move animation starts.
		this.StopAction(OnHpChangeTag);
		
		ShowAnim("MiceBox_move" + suffix,false);
	}
	
	/// <summary>
	/// Clears every track of the main skeleton only; the inspiration overlay keeps playing.
	/// </summary>
	public void StopAnim()
	{
		this.anim.state.ClearTracks();
	}
	
	private void QuickChangeZ(float offset)
	{
		Vector3 p = this.transform.localPosition;
		this.transform.localPosition = new Vector3(p.x, p.y, p.z + offset);
	}
	
	/// <summary>
	/// Only an hp drop plays a type-specific animation and picks a delay; the elimination effect
	/// then plays for any type. With a delay, the base update is deferred under OnHpChangeTag; with
	/// none (hp not dropping, or unlisted types such as Table) it runs at once.
	/// </summary>
	public override void OnHPChange()
	{
		float delayTime = 0;
		if (_model.hp < _model.lastHp)
		{
			switch(element.type)
			{
			case ElementType.AddStep:
			case ElementType.ColorCopier:
			case ElementType.Climber:
			case ElementType.MarkedJelly:
			case ElementType.BakeEventElement:
			case ElementType.Jelly:
			case ElementType.Fish:
				delayTime = 0.334f;
				ShowElimAnim();
				break;
				
			case ElementType.Lock:
				delayTime = 0.6f;
				ShowElimAnim();
				break;
				
			case ElementType.Clock:
				delayTime = 0.57f;
				ShowClockElimAnim("eliminate");
				break;
			
			case ElementType.Waffle:
				// A second hit cancels the earlier pending update; if one was pending the skin is
				// set to "Waffle" plus the hp just lost (hp 1 gives "Waffle2") before the break
				// plays.
				this.StopAction(OnHpChangeTag);
				
				if (_onHpChangeLater)
				{
					SetAnimSkin("Waffle" + (element.hp + 1));
				}
				
				delayTime = 0.7f;
				ShowElimAnim();
				break;
			
			case ElementType.FlyMob:
				if (element.hp == 0)
				{
					delayTime = 0.767f;
					ShowElimAnim();
					SoundManager.Instance.ElimMonster();
				}
				else
				{
					delayTime = 0.467f;
					ShowAnim("hit");
					SoundManager.Instance.MonsterDizzy();
				}
				break;
			
			case ElementType.FireWork:
				this.StopAction(OnHpChangeTag);
				// Stages count up as hp falls: lastHp 3 to hp 2 gives "break_0_1".
				int lastHp = 3 - _model.lastHp;
				int hp = 3 - _model.hp;
				string anim = "break_" + lastHp + "_" + hp;
				ShowAnim(anim);
				delayTime = 1.2f;
				break;
			
			case ElementType.Button:
				this.StopAction(OnHpChangeTag);
				// Uses the raw hp values, e.g. 5 to 4 gives "Button_break_5_4".
				string animB = "Button_break_" + _model.lastHp + "_" + _model.hp;
				ShowAnim(animB);
				delayTime = 0.97f;

				break;
			
			case ElementType.AntiqueBox:
				delayTime = 0.633f;
				ShowAntiqueBoxElimAnim();
				break;
			
			case ElementType.Alternater:
				delayTime = 0.4f;
				ShowElimAnim();
				break;

			case ElementType.CupCake:
				delayTime = 0.4f;
				UpdateAnimSkin();
				ShowElimAnim();
				break;
			
			case ElementType.MiceBox:
				this.StopAction(OnHpChangeTag);
				delayTime = 0.833f;
				ShowAnim("MiceBox_broken_" + (_model.hp + 1));
				break;
			
			case ElementType.CottonCandy:
				// The object is activated again before the break animation plays.
				gameObject.SetActive(true);
				ShowAnim("cottin_break");
				delayTime = 0.3f;
				break;
			
			case ElementType.Umbrella:
				if (_onHpChangeLater)
				{
					// umbrella might be refilled immediatelly without waiting for animations done
					this.StopAction(OnHpChangeTag);
					umbrellaView.UpdateView(element.umbrellaColorsGot, element.umbrellaColorsNum);
				}
				// Only colors past umbrellaColorsNum are shown: with Num 2 and three colors got,
				// only the third is passed to ShowColor.
				List<ElementColor> eles = new List<ElementColor>();
				for (int i = element.umbrellaColorsNum; i < element.umbrellaColorsGot.Count; ++i)
				{
					eles.Add(element.umbrellaColorsGot[i]);
				}
				umbrellaView.ShowColor(eles);
				ShowAnim("strike", false, 0f, false);
				delayTime = 1.14f;
				SoundManager.Instance.PlayUmbrellaSound(SoundManager.UmbrellaSoundType.Match, 0);
				// When dead, "eliminate" is queued 0.8 s after the strike and the base update
				// waits 1.14 + 2.54 = 3.68 s.
				if (_model.isDead)
				{
					AddAnim("eliminate", false, 0.8f);
					delayTime += 2.54f;
				}
				break;

			case ElementType.Lamp:
				delayTime = 0.6f;
				ShowElimAnim();
				break;
			
			case ElementType.Statue:
				delayTime = 0.1f;
				break;

			case ElementType.Telephone:
				ShowElimAnim();
				delayTime = 0.533f;
				break;
            
            case ElementType.RedCarpetRolls:
                ShowElimAnim();
                delayTime = 1.1f;
                break;
			}
			
			EffectController.Current.PlayElimElementEffect(this);
		}
		
		if (delayTime > 0)
		{
			// Tagged so falling (Firework), mouse moves and repeated hits can cancel the pending
			// base update with StopAction.
			_onHpChangeLater = true;
			MTSequence sq = new MTSequence(
				new MTDelayTime(delayTime),
				new MTCallFunc(CallBaseOnHPChange)
			);
			sq.Tag = OnHpChangeTag;
			this.RunAction(sq);
		}
		else
		{
			base.OnHPChange();
		}
	}
	
	/// <summary>
	/// Clears the pending flag before running the base update, ending the window opened in
	/// OnHPChange.
	/// </summary>
	protected void CallBaseOnHPChange()
	{
		_onHpChangeLater = false;
		base.OnHPChange();
	}
	
	/// <summary>
	/// Returns the overlay to the pool and clears both references before the base recycle, so a
	/// later InitView builds a new overlay.
	/// </summary>
	public override void OnRecycled()
	{
		if (_inspirationObj != null)
		{
			AssetUtility.PoolDestroy(_inspirationObj);
		}
		
		_inspirationObj = null;
		_inspirationAnim= null;
		
		base.OnRecycled();
	}
	
	public void HideInspiration()
	{
		if (_inspirationObj != null)
		{
			_inspirationObj.SetActive(false);
		}
	}
	
	public void OnTriggerCDChange()
	{
		// Jam jar and bubble nozzle refresh the skin while playing "strike", then return to the
		// still animation after 0.4 s.
		if (element.type == ElementType.JamJar)
		{
			UpdateAnimSkin("strike");
			
			this.RunActions(
				new MTDelayTime(0.4f),
				new MTCallFunc(
					() => {
						this.ShowStillAnim();
					}
				)
			);
		}
		else if (element.type == ElementType.PopcornBucket && element.triggerCD >= 0)
		{
			this.StopAction(ActionStillLater);
			
			// Stage = 3 minus countdown: countdown 2 gives "broken_0_1", countdown 0 gives
			// "broken_2_3". The refresh after 0.9 s is tagged so the next change or trigger
			// cancels it first.
			int popcornBucketTriggerCD = 3 - element.triggerCD;
			
			string anim = "broken_" + (popcornBucketTriggerCD - 1) + "_" + popcornBucketTriggerCD;
			float delayTime = 0.9f;
			
			ShowAnim(anim);
			
			MTSequence sq = new MTSequence(
				new MTDelayTime(delayTime),
				new MTCallFunc(UpdateView)
			);
			sq.Tag = ActionStillLater;
			
			this.RunAction(sq);
		}
		else if (element.type == ElementType.BubbleNozzle)
		{
			UpdateAnimSkin("strike");
			
			this.RunActions(
				new MTDelayTime(0.4f),
				new MTCallFunc(
					() => {
						this.ShowStillAnim();
					}
				)
			);
		}
		
		// Played for every type, including types with no branch above.
		EffectController.Current.PlayElimElementEffect(this);
	}
	
	public void ShowInPlatform(int index)
	{
		if (element.type == ElementType.FlyMob)
		{
			ShowAnim("entrance_" + (index + 1));
		}
	}
	
	/// <summary>
	/// True unless the model is locked against elimination.
	/// </summary>
	public bool CanShowFallingOrDroppedAnim()
	{
		if (!this.model.isElimLocked)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Clock flies its own object: hides the number, recycles the view and removes it from the map.
	/// Other types get a new flying object from the target model. New objects are parked at -9999
	/// until the first callback moves them to the element's position. Returns false when no object
	/// exists.
	/// </summary>
	public override bool ShowCollectAnim(int index)
	{
		GameObject flyView = null;
		bool needHideOrg = true;
		TargetModel targetModel = LevelController.Current.level.targets[index];
		if (element.type == ElementType.Clock)
		{
			flyView = gameObject;
			
			ClockNumber.Hide(0);
			OnRecycled();
			LevelController.Current.currGridView.RemoveFromMap(this);

			needHideOrg = false;
		}
		else
		{
			flyView = AssetUtility.CreateFlyingTargetByTargetModel(targetModel, element);
		}
		
		if (flyView != null)
		{
			if (element.type == ElementType.Lawnmower)
			{
				flyView.GetComponent<ElementLawnmower>().FullProgress();
			}
			
			if (needHideOrg)
			{
				flyView.transform.position = new Vector3(-9999.0f, -9999.0f, 0);
			}
			
            // 加入當前位置，否則容易撞色
            var markZOffset = 0f;
            // Marked jelly's flying object is placed 0.1 lower on z than the element.
            if (this.element.isMarkedJelly)
			{
				// marked jelly effect will conflict with standard collect effect of other elements
				markZOffset = -0.1f;
			}            
            Vector3 flyViewPos = this.transform.position + new Vector3(0, 0, markZOffset);
			
			SkeletonAnimation flyAnim = flyView.gameObject.GetComponentInChildren<SkeletonAnimation>();
			// animDelay runs before placing the object and starting its show animation, showDelay
			// between that and the flight: Table flies 0.52 + 0.833 = 1.353 s after the call. Both
			// stay 0 when the object has no SkeletonAnimation.
			float showDelay = 0.0f;
			float animDelay = 0.0f;
			if (flyAnim != null)
			{
				switch (element.type)
				{
				case ElementType.CupCake:
					showDelay = 0.6666666f;
					break;
					
				case ElementType.Alternater:
					showDelay = 0.833f;
					break;
					
				case ElementType.Waffle:
					showDelay = 0.6666666f;
					break;
					
				case ElementType.Climber:
				case ElementType.FireWork:
					showDelay = 0.967f;
					break;
					
				case ElementType.EndlessWell:
					showDelay = 0.933f;
					if (element.levelSkinType == LevelSkinType.Halloween)
					{
						showDelay = 0.833333f;
					}
					break;

				case ElementType.Button:
					flyAnim.state.SetAnimation(0, "still_0", false);
					showDelay = 0.967f;
					animDelay = 0.4f;
					break;
				
				case ElementType.Clock:
					showDelay = 0.84f;
					break;
				
				case ElementType.Table:
					animDelay = 0.52f;
					showDelay = 0.833f;
					break;
				
				case ElementType.Piano:
					animDelay = 0.2f;
					showDelay = 1.233f;
					break;
				
				case ElementType.Lamp:
					animDelay = 0.15f;
					break;
				
				case ElementType.Telephone:
					animDelay = 0.1f;
					showDelay = 0.8f;
					break;
				
				case ElementType.CuckooClock:
					animDelay = 0.23f;
					showDelay = 0.7f;
					break;
				
				case ElementType.Statue:
					animDelay = 0.1f;
					showDelay = 0.8f;
					break;
				
				case ElementType.TrainCarriage:
					if(LevelController.Current.currGridView.toyTrain.model.win == false)
					{
						animDelay = 0.0f;
					}
					else
					{
						// After the train has won, the delay grows 0.3 s per carriage: four
						// carriages give 1.2 s; the collect sound is scheduled with the same
						// delay.
						animDelay = LevelController.Current.currGridView.toyTrain.model.trainCarriages.Count * 0.3f;
					}
					showDelay = 0.3f;
					SoundManager.Instance.PlaySoundToyTrain(SoundManager.ToyTrainSoundType.Collect, animDelay);
					break;
				
				}
			}
			
			SkeletonRenderer skeletonRenderer = flyView.GetComponentInChildren<SkeletonRenderer>();
			if (skeletonRenderer != null)
			{
				Renderer r = skeletonRenderer.gameObject.GetComponentInChildren<Renderer>();
				if (r != null)
				{
					r.sortingLayerName = "AboveGrid";
				}
			}
			
			ShowCollectEffect();
			
			// Curve index chosen per type for ItemFlyToTargetByAnimCurve; unlisted types use 0,
			// and the Halloween well uses 10 instead of 2.
			int curveIndexUsed = 0;
			if (element.type == ElementType.CupCake || element.type == ElementType.Waffle || element.type == ElementType.Alternater || element.type == ElementType.Clock
				|| element.type == ElementType.CuckooClock || element.type == ElementType.TrainCarriage)
			{
				curveIndexUsed = 1;
			}
			else if (element.type == ElementType.Climber)
			{
				curveIndexUsed = 2;
			}
			else if (element.type == ElementType.EndlessWell)
			{
				curveIndexUsed = 2;
				if (model.levelSkinType == LevelSkinType.Halloween)
				{
					curveIndexUsed = 10;
				}
			}
			else if (element.type == ElementType.Umbrella)
			{
				curveIndexUsed = 3;
			}
			else if (element.type == ElementType.Table)
			{
				curveIndexUsed = 4;
			}
			else if (element.type == ElementType.Piano)
			{
				curveIndexUsed = 11;
			}
			else if (element.type == ElementType.Lamp)
			{
				curveIndexUsed = 6;
			}
			else if (element.type == ElementType.Statue)
			{
				curveIndexUsed = 7;
			}
			else if (element.type == ElementType.Telephone)
			{
				curveIndexUsed = 8;
			}

			Debug.Log("ShowCollectAnim ItemFlyToTargetByAnimCurve before run action " + element.type + element.position);
			// The sequence runs on the flying object. A destroyed Unity object compares equal to
			// null, so the checks skip steps once it is gone. The Halloween well is shifted by
			// (-1.3, 1.5) and loops "flying" here, since ShowCollectSpineAnim skipped that for its
			// skin.
			flyView.RunActions(
				new MTDelayTime(animDelay),
				new MTCallFunc(
					() => {
						if ( flyView != null )
						{
							flyView.transform.position = flyViewPos;
							ShowCollectSpineAnim(element.type, flyAnim);
						}
				}
				),
				new MTDelayTime(showDelay),
				new MTCallFunc(
					() => {
							if ( flyView != null )
						{
							Debug.Log("ShowCollectAnim ItemFlyToTargetByAnimCurve before flyview fly" + element.type + element.position);
							if (element.type == ElementType.EndlessWell)
							{
								if (element.levelSkinType == LevelSkinType.Halloween)
								{
									flyView.transform.position += new Vector3(-1.3f, 1.5f, 0);
									flyAnim.state.SetAnimation(0, "flying", true);
								}
							}
							EffectController.Current.ItemFlyToTargetByAnimCurve(flyView, index, false, 0.0f, curveIndexUsed, null, true, false);
							ShowCollectFlyEffect(flyView, index, curveIndexUsed);
						}
					}
				)
			);
			return true;
		}
		Debug.Log("Cannot find flyView for collect target:" + index + element.type + element.position);
		return false;
	}
	
	/// <summary>
	/// Plays the show or fly animation on track 0 of the flying object; show-then-fly types queue a
	/// looping "flying" after a one-shot "show". A null skeleton or an unlisted type does nothing.
	/// </summary>
	void ShowCollectSpineAnim(ElementType elemType, SkeletonAnimation anim)
	{
		if (anim == null)
		{
			return;
		}
		
		switch (elemType)
		{
		case ElementType.CupCake:
			anim.state.SetAnimation(0, "Cake_show", false);
			break;
		case ElementType.Alternater:
			anim.state.SetAnimation(0, _animPrefix + "show", false);
			break;
		case ElementType.Waffle:
			anim.state.SetAnimation(0, "Waffle_show", false);
			break;
		case ElementType.Climber:
			anim.state.SetAnimation(0, "Balloon_show", false);
			anim.state.AddAnimation(0, "Balloon_flying", true, 0f);
			break;
		case ElementType.Table:
		case ElementType.CuckooClock:
		case ElementType.Statue:
		case ElementType.Telephone:
		case ElementType.Button:
		case ElementType.FireWork:
			anim.state.SetAnimation(0, "show", false);
			anim.state.AddAnimation(0, "flying", true, 0f);
			break;

		case ElementType.Piano:
			anim.state.SetAnimation(0, "show", false);
			anim.state.AddAnimation(0, "flying", true, 0f);
			break;

		case ElementType.EndlessWell:
			anim.state.SetAnimation(0, "show", false);
			if (element.levelSkinType != LevelSkinType.Halloween)
			{
				anim.state.AddAnimation(0, "flying", true, 0f);
			}
			break;
		case ElementType.Clock:
			anim.state.SetAnimation(0, "show", false);

			break;
		case ElementType.Umbrella:
			anim.state.SetAnimation(0, "fly", true);
			break;
		case ElementType.Lamp:
			anim.state.SetAnimation(0, "flying", true);
			break;
		case ElementType.MarkedJelly:
			anim.state.SetAnimation(0, "flying", true);
			break;

		}
	}
	
	protected void ShowCollectEffect()
	{
		string effect = null;
		float duration = 2;
		if (_elemCollectWithEffect.Contains(element.type))
		{
			effect = "Effects/Particle/target/target_flying";
		}
		else if (element.type == ElementType.EndlessWell)
		{
			effect = "Effects/Particle/music/Music_target_flying";
			if (model.levelSkinType == LevelSkinType.Halloween)
			{
				effect = "Effects/Particle/activity/Gravestone_target_flying";
			}
		}

		if (effect != null)
		{
			// The burst is placed at the element's cell (col as x, row as y) and destroyed after 2
			// s.
			EffectController.Current.ShowEffectAndDestroy(effect, new Vector2(element.col, element.row), 0, duration, 1);
		}
	}
	
	/// <summary>
	/// The trail is created directly, given the flying object's parent and local position, and sent
	/// along the same curve index; EndlessWell trails also pass through
	/// EffectController.TrailRendererBugFix first.
	/// </summary>
	protected void ShowCollectFlyEffect(GameObject flyView, int index, int curveIndex)
	{
		string effect = null;
		if (_elemFlyWithEffect.Contains(element.type))
		{
			effect = "Effects/Particle/target/target_flying2";
		}
		else if (element.type == ElementType.EndlessWell)
		{
			effect = "Effects/Particle/music/Music_target_flying2";
			if (model.levelSkinType == LevelSkinType.Halloween)
			{
				effect = "Effects/Particle/activity/Gravestone_target_flying2";
			}
		}
		else if(element.type == ElementType.Lamp)
		{
			effect = "Effects/Particle/Lamp/Lamp_flying";
		}

		if (effect != null)
		{
			// do not use effect controller to instantiate the prefab because auto poolpreload
			GameObject prefab = AssetUtility.InstantiatePrefab(effect);
			
			prefab.transform.SetParent(flyView.transform.parent);
			prefab.transform.localPosition = flyView.transform.localPosition;
			if (element.type == ElementType.EndlessWell)
			{
				EffectController.TrailRendererBugFix(prefab);
			}
			EffectController.Current.ItemFlyToTargetByAnimCurve(prefab, index, false, 1.0f, curveIndex, null, false, true);
		}
	}
	
	/// <summary>
	/// Click reactions are conditional: antique box only at hp 1 over an Antique, mice box only
	/// with mice, Climber not while "Balloon_fly_up" plays, Umbrella only from "still". Types with
	/// a click replay flag return to still when the click finishes.
	/// </summary>
	public virtual void ShowClickAnim()
	{
		switch (element.type)
		{
		case ElementType.AntiqueBox:
			GridModel gridModel = LevelController.Current.currGridView.model;
			CellModel cellModel = gridModel.GetCellAt(this.row, this.col);
			if (cellModel.collectionModel != null && cellModel.collectionModel.type == CollectionType.Antique && element.hp == 1)
			{
				ShowAnim("antiquebox_click");
			}
			break;
			
		case ElementType.MiceBox:
			GridModel gridModel1 = LevelController.Current.currGridView.model;
			CellModel cellModel1 = gridModel1.GetCellAt(this.row, this.col);
			if (cellModel1.HasMice )
			{
				ShowAnim("MiceBox_click");
			}
			break;
			
		case ElementType.Climber:
			if (anim.AnimationName != "Balloon_fly_up")
			{
				ShowAnim(_animPrefix + "click");
			}
			break;
			
		case ElementType.EndlessWell:
		case ElementType.Alternater:
		case ElementType.CupCake:
		case ElementType.PopcornBucket:
			ShowAnim(_animPrefix + "click");
			break;
		
		case ElementType.Clock:
		case ElementType.CuckooClock:
		case ElementType.Lock:
			ShowAnim("click");
			break;
		
		case ElementType.Umbrella:
			if (anim.AnimationName == "still")
			{
				ShowAnim("click", false, 0f, false);
			}
			break;
		
		case ElementType.Lamp:
			if (element.levelSkinType == LevelSkinType.Halloween)
			{
				ShowAnim("click");
			}
			break;
		}
	}
	
	public override bool isGridMasked
	{
		get
		{
			return base.isGridMasked;
		}
		// Besides the base flag, the whole GameObject is masked or unmasked through the level's
		// grid mask, and only when an inspiration overlay exists.
		set
		{
			base.isGridMasked = value;
			
			if (_inspirationAnim != null)
			{
				LevelController controller = LevelController.Current;
				if (controller != null)
				{
					GridMask gridMask = controller.gridMask;
					if (gridMask != null)
					{
						if (value)
						{
							gridMask.MaskGameObject(this.gameObject);
						}
						else
						{
							gridMask.UnmaskGameObject(this.gameObject);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs LateUpdate twice on the main skeleton and on the overlay, and asks the clock number to
	/// prepare as well for clocks.
	/// </summary>
	public void PrepareForMask()
	{
		if (_anim != null)
		{
			_anim.LateUpdate();
			_anim.LateUpdate();
		}
		if (_inspirationAnim != null)
		{
			_inspirationAnim.LateUpdate();
			_inspirationAnim.LateUpdate();
		}
		
		if (element.type == ElementType.Clock)
		{
			ClockNumber.PrepareForMask();
		}
	}
	
	/// <summary>
	/// Does nothing while born from a container, without a child node, or mid-jump. Umbrella plays
	/// "affected" and after 0.867 s returns to still only if that animation is still current. Other
	/// types rise 0.16 × scale while growing 10% over 1/7 s, then fall back with the inverse scale:
	/// scale 2 rises 0.32.
	/// </summary>
	public virtual void ShowJump(bool toLeft, float jumpHeightScale)
	{
		if (borningFromContainer) return;
		if (childNode == null) return;
		if (_isJumping) return;
		_isJumping = true;

		if (element.type == ElementType.Umbrella)
		{
 			PlayAffectedAni();
			this.RunActions(
				new MTDelayTime(0.867f),
				new MTCallFunc(
					() => {
						if (anim.AnimationName == "affected")
						{
							ShowStillAnim();
						}
						_isJumping = false;
					}
				)
			);
		}
		else
		{
			childNode.gameObject.RunActions(
				new MTSpawn(
					new MTMoveBy(0.14285715f, Vector3.up*0.16f*jumpHeightScale),
					new MTScaleBy(0.14285715f, (1f+0.1f)/1f)
				),
				new MTSpawn(
					new MTMoveBy(0.14285715f, Vector3.down*0.16f*jumpHeightScale),
					new MTScaleBy(0.14285715f, 1f/(1f+0.1f))
				),
				new MTCallFunc(
					() => {
						_isJumping = false;
					}
				)
			);
		}
	}
	
	/// <summary>
	/// Reset in InitView; cleared by the last action of the shake sequence.
	/// </summary>
	private bool _isElementShaking = false;
	
	public bool isElementShaking
	{
		get
		{
			return _isElementShaking;
		}
	}
	
	public void ShakeSlightly(ElementShakeInfo[] infos)
	{
		if (_isElementShaking)
		{
			return;
		}
		
		if (childNode == null)
		{
			return;
		}
		
		// One MoveBy per info, then a callback that clears the flag; an empty array clears it at
		// once. The child only ends where it started if the directions sum to zero.
		_isElementShaking = true;
		MTFiniteTimeAction[] actions = new MTFiniteTimeAction[infos.Length + 1];
		for (int i = 0; i < infos.Length; ++i)
		{
			actions[i] = new MTMoveBy(infos[i].time, infos[i].direction);
		}
		actions[actions.Length - 1] = new MTCallFunc(
			() => {
				_isElementShaking = false;
			}
		);
		childNode.gameObject.RunActions(actions);
	}
	
	protected override float GetBlowShakeDirectionScale()
	{
		// Steady is checked first, so a steady, movable element gets 0.5; movable alone gets 0.7.
		if (element.isSteady)
		{
			return 0.5f;
		}
		else if (element.isMovable)
		{
			return 0.7f;
		}
		return base.GetBlowShakeDirectionScale();
	}
}
