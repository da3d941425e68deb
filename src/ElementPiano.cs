/*
 * Drives a piano board element made of a stand, a stave and eight notes. Each part is a Spine
 * skeleton with its own small state machine: it stores the float returned by SpineUtil.PlayAnim as
 * a countdown, then moves to a follow-up pose when the countdown runs out. ElementPiano turns
 * model hp changes into strikes on the stand and stave. It queues the matching note strikes so
 * that its own Update lights them one at a time, 0.35 s apart. Notes below the current strike
 * index stay bright, so each counted hp change lights one more note, and elimination and death
 * come in from outside through PlayElim and PlayDie.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;

public sealed class ElementPiano : Element
{
	public PianoStand stand;
	public PianoStave stave;
	/// <summary>
	/// Its length must be at least NOTE_COUNT, because the show, hide and elimination loops index
	/// all eight entries.
	/// </summary>
	public PianoNote[] notes = new PianoNote[NOTE_COUNT];
	public const float COLLECT_BEFORE_DELAY = 0.2f;
	public const float COLLECT_AFTER_DELAY = 1.233f;

	const float NOTE_STRIKE_DELAY = 0.35f;
	const int NOTE_COUNT = 8;
	/// <summary>
	/// Indexes of notes waiting to strike, in strike order; Update removes one each time the delay
	/// reaches zero.
	/// </summary>
	Queue<int> _noteStrikeIndexQueue;
	/// <summary>
	/// Seconds left before the next queued note strikes; zero means the timer is idle.
	/// </summary>
	float _noteStrikeDelayTime;
	/// <summary>
	/// Index of the next note to strike; every note below it is already bright.
	/// </summary>
	int _noteStrikeCurIndex;
	GameObject _clickEffectObject;
	GameObject _strikeEffectObject;

	/// <summary>
	/// Model hp shifted down by one, and every piano calculation here uses it; for example, hp 9
	/// gives 8, which means no note is lit yet.
	/// </summary>
	public int TrueHp
	{
		get { return model.hp - 1; }
	}
	public int TrueLastHp
	{
		get { return model.lastHp - 1; }
	}

	void Awake()
	{
		// The stave and notes start hidden, and InitView shows them only when TrueHp is between 1
		// and 8.
		HideStaveAndAllNote();
	}

	protected override void InitView()
	{
		base.InitView();
		_needToPlayStillAfterClick = true;

		_noteStrikeIndexQueue = new Queue<int>(NOTE_COUNT);
		_noteStrikeDelayTime = 0f;
		// Counts the notes already struck: hp 6 gives TrueHp 5 and index 3, so the loop below
		// lights notes 0 to 2.
		_noteStrikeCurIndex = NOTE_COUNT - TrueHp;

		// Out-of-range hp returns before the show call, leaving the stave and notes hidden from
		// Awake.
		if (TrueHp > NOTE_COUNT || TrueHp <= 0)
		{
			return;
		}
		
		ShowStaveAndAllNote();
		for (int i = _noteStrikeCurIndex; i > 0; --i)
		{
			notes[i - 1].PlayStillBright();
		}
	}

	public override void UpdateView()
	{
		base.UpdateView();
	}

	protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0f)
	{
		base.UpdateAnimSkin(animName, loop, startTime);
	}

	public override void PlayAffectedAni()
	{
		PlayAffected();
	}

	public override void ShowStillAnim()
	{
		PlayStill();
	}

	public override void ShowClickAnim()
	{
		// Clicks are ignored unless the element's own animation is "still", so a click never cuts
		// into another animation on that skeleton.
		if (anim.AnimationName != "still")
		{
			return;
		}
		PlayClick();
	}

	public override bool ShowCollectAnim(int index)
	{
		return base.ShowCollectAnim(index);
	}

	public override void ShowJump(bool toLeft, float jumpHeightScale)
	{
		// The flag is cleared only by the final callback, so any call made while a jump runs does
		// nothing.
		if (_isJumping)
		{
			return;
		}
		_isJumping = true;

		const float BACK_TIME = 1.0f / 7.0f;
		// A short bob in two steps of 1/7 s: rise 0.02 while scaling by 1.02, then drop back 0.02
		// while scaling to 0.61.
		this.RunActions(
			new MTSpawn(
				new MTMoveBy(BACK_TIME, Vector3.up * 0.02f),
				new MTScaleBy(BACK_TIME, 1.02f)),
			new MTSpawn(
				new MTMoveBy(BACK_TIME, Vector3.down * 0.02f),
				new MTScaleTo(BACK_TIME, 0.61f)),
			new MTCallFunc(() => _isJumping = false));
		PlayAffectedAni();
	}

	public override void OnAnimCompleteDelegate(TrackEntry trackEntry)
	{
		base.OnAnimCompleteDelegate(trackEntry);
	}

	public override void OnHPChange()
	{
		// Negative or unchanged hp returns early, so a repeated notification for the same value
		// plays no second strike.
		if (TrueHp < 0 || TrueHp == TrueLastHp)
		{
			return;
		}
		PlayStrike();
	}

	void Update()
	{
		// When the delay reaches zero, one queued note strikes, and the delay restarts only if
		// more notes wait; this spaces the strikes 0.35 s apart.
		if (_noteStrikeDelayTime > 0)
		{
			_noteStrikeDelayTime -= Time.deltaTime;
			if (_noteStrikeDelayTime <= 0)
			{
				_noteStrikeDelayTime = 0;
				if (_noteStrikeIndexQueue.Count > 0)
				{
					int i = _noteStrikeIndexQueue.Dequeue();
					notes[i].PlayStrike();
					if (_noteStrikeIndexQueue.Count > 0)
					{
						_noteStrikeDelayTime = NOTE_STRIKE_DELAY;
					}
				}
			}
		}
	}

	void PlayStill()
	{
		stand.PlayStill();
		stave.PlayStill();
	}

	void PlayAffected()
	{
		stand.PlayAffected();
	}

	void PlayClick()
	{
		stand.PlayClick();
		stave.PlayClick();
		// Any earlier click effect still held is passed to AssetUtility.PoolDestroy first, so this
		// field keeps at most one effect.
		if(_clickEffectObject != null)
		{
			AssetUtility.PoolDestroy(_clickEffectObject);
		}
		_clickEffectObject = EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Piano/Piano_click", this.col, this.row, 0f);
		SoundManager.Instance.PlayPianoSound(SoundManager.PianoSoundType.Click);
	}

	void PlayStrike()
	{
		// TrueHp 0 selects the final strike variant, after which both the stand and the stave go
		// on to their looping shake.
		bool isDead = (TrueHp == 0);
		stand.PlayStrike(isDead);
		stave.PlayStrike(isDead);

		// The timer starts only when nothing is queued; a running countdown belongs to an earlier
		// note, and resetting it would delay that note.
		if (_noteStrikeIndexQueue.Count == 0)
		{
			_noteStrikeDelayTime = NOTE_STRIKE_DELAY;
		}
		// Once the index passes the last note, nothing is enqueued, so further strikes play only
		// the stand, stave, sound and effect.
		if (_noteStrikeCurIndex <= NOTE_COUNT - 1)
		{
			_noteStrikeIndexQueue.Enqueue(_noteStrikeCurIndex++);
		}
		SoundManager.Instance.PlayPianoSound(SoundManager.PianoSoundType.Match);
		if(_strikeEffectObject != null)
		{
			AssetUtility.PoolDestroy(_strikeEffectObject);
		}
		_strikeEffectObject = EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Piano/Piano_strike", this.col, this.row, 0f, 3f);
	}

	public void PlayElim()
	{
		stand.PlayElim();
		stave.PlayElim();
		for (int i = 0; i < NOTE_COUNT; ++i)
		{
			notes[i].PlayElim();
		}
		EffectController.Current.PlayElimElementEffect(this);
		SoundManager.Instance.PlayPianoSound(SoundManager.PianoSoundType.Elim);
	}

	public void PlayDie()
	{
		stand.PlayDie();
		EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Piano/Piano_eliminate_1", this.col, this.row);
	}

	void ShowStaveAndAllNote()
	{
		stave.gameObject.SetActive(true);
		for (int i = 0; i < NOTE_COUNT; ++i)
		{
			notes[i].gameObject.SetActive(true);
		}
	}

	void HideStaveAndAllNote()
	{
		stave.gameObject.SetActive(false);
		for (int i = 0; i < NOTE_COUNT; ++i)
		{
			notes[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the time until the last queued note strikes: the running delay plus 0.35 s for each
	/// further queued note. For example, 0.2 s left with three queued gives 0.2 + 2 × 0.35 = 0.9 s.
	/// </summary>
	public float GetNoteStrikeWaitTime()
	{
		if (_noteStrikeDelayTime <= 0)
		{
			return 0;
		}
		int queueCount = _noteStrikeIndexQueue.Count;
		if (queueCount > 1)
		{
			return _noteStrikeDelayTime + (queueCount - 1) * NOTE_STRIKE_DELAY;
		}
		return _noteStrikeDelayTime;
	}
}

/// <summary>
/// One note's skeleton: it loops a dark or a bright still pose, or runs a one-shot. When a
/// one-shot's countdown ends, a strike settles into the bright loop and an eliminate hides the
/// skeleton object.
/// </summary>
public sealed class PianoNote : MonoBehaviour
{
	const string ANIM_STILL_1 = "still_1";
	const string ANIM_STILL_2 = "still_2";
	const string ANIM_STRIKE = "strike";
	const string ANIM_ELIM = "eliminate";

	public SkeletonAnimation spine;
	public PianoNoteState State { get; private set; }
	public float DelayTime { get; private set; }

	void Awake()
	{
		PlayStillDark();
	}

	void Update()
	{
		if (DelayTime <= 0)
		{
			return;
		}

		DelayTime -= Time.deltaTime;
		if (DelayTime > 0)
		{
			return;
		}
		DelayTime = 0;

		switch (State)
		{
		case PianoNoteState.Strike:
			PlayStillBright();
			break;
		case PianoNoteState.Elim:
			spine.gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The returned float becomes DelayTime, the countdown that Update uses to pick the follow-up
	/// state.
	/// </summary>
	float PlayAnim(string animName, bool loop = false)
	{
		return SpineUtil.PlayAnim(spine, animName, loop);
	}

	public void PlayStillDark()
	{
		State = PianoNoteState.Still_Dark;
		DelayTime = 0f;
		PlayAnim(ANIM_STILL_1, true);
	}

	public void PlayStillBright()
	{
		State = PianoNoteState.Still_Bright;
		DelayTime = 0f;
		PlayAnim(ANIM_STILL_2, true);
	}

	public void PlayStrike()
	{
		// Resets to the dark loop first, so the strike starts from the unlit pose whatever the
		// note showed, unless no state has been set yet.
		if (State != PianoNoteState.None)
		{
			PlayStillDark();
		}
		State = PianoNoteState.Strike;
		DelayTime = PlayAnim(ANIM_STRIKE);
	}

	public void PlayElim()
	{
		// Elimination always starts from the bright loop.
		if (State != PianoNoteState.Still_Bright)
		{
			PlayStillBright();
		}
		State = PianoNoteState.Elim;
		DelayTime = PlayAnim(ANIM_ELIM);
	}
}

/// <summary>
/// Stand skeleton states. Click, affected and the non-final strike return to the still loop when
/// their countdown ends. The final strike and eliminate go on to a looping shake, and die hides the
/// skeleton object.
/// </summary>
public sealed class PianoStand : MonoBehaviour
{
	const string ANIM_STILL = "still";
	const string ANIM_CLICK = "click";
	const string ANIM_AFFECTED = "affected";
	const string ANIM_STRIKE_1_7 = "strike1_7";
	const string ANIM_STRIKE_8 = "strike8";
	const string ANIM_SHAKE = "shake";
	const string ANIM_ELIM = "eliminate";
	const string ANIM_DIE = "eliminate_1";
	
	public SkeletonAnimation spine;
	public PianoFrameState State { get; private set; }
	public float DelayTime { get; private set; }
	
	void Awake()
	{
		PlayStill();
	}
	
	void Update()
	{
		if (DelayTime <= 0)
		{
			return;
		}
		
		DelayTime -= Time.deltaTime;
		if (DelayTime > 0)
		{
			return;
		}
		DelayTime = 0;
		
		switch (State)
		{
		case PianoFrameState.Click:
		case PianoFrameState.Affected:
		case PianoFrameState.Strike_1_7:
			PlayStill();
			break;
		case PianoFrameState.Strike_8:
		case PianoFrameState.Elim:
			PlayShake();
			break;
		case PianoFrameState.Die:
			spine.gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}
	
	float PlayAnim(string animName, bool loop = false)
	{
		return SpineUtil.PlayAnim(spine, animName, loop);
	}
	
	public void PlayStill()
	{
		State = PianoFrameState.Still;
		DelayTime = 0f;
		PlayAnim(ANIM_STILL, true);
	}
	
	public void PlayClick()
	{
		// Compares underlying enum values, so the declaration order of PianoFrameState decides
		// which states a click may not interrupt.
		if (State > PianoFrameState.Click)
		{
			return;
		}
		if (State != PianoFrameState.None)
		{
			PlayStill();
		}
		
		State = PianoFrameState.Click;
		DelayTime = PlayAnim(ANIM_CLICK);
	}
	
	public void PlayAffected()
	{
		// Each one-shot here first resets to the still pose, unless no state has been set yet.
		if (State != PianoFrameState.None)
		{
			PlayStill();
		}
		
		State = PianoFrameState.Affected;
		DelayTime = PlayAnim(ANIM_AFFECTED);
	}

	public void PlayStrike(bool isDead)
	{
		if (State != PianoFrameState.None)
		{
			PlayStill();
		}
		
		if (isDead)
		{
			State = PianoFrameState.Strike_8;
			DelayTime = PlayAnim(ANIM_STRIKE_8);
		}
		else
		{
			State = PianoFrameState.Strike_1_7;
			DelayTime = PlayAnim(ANIM_STRIKE_1_7);
		}
	}

	void PlayShake()
	{
		if (State != PianoFrameState.None)
		{
			PlayStill();
		}
		
		State = PianoFrameState.Shake;
		// A zero delay keeps Update from ever leaving the shake loop; only another Play call ends
		// it.
		DelayTime = 0f;
		PlayAnim(ANIM_SHAKE, true);
	}

	public void PlayElim()
	{
		State = PianoFrameState.Elim;
		DelayTime = PlayAnim(ANIM_ELIM);
	}

	public void PlayDie()
	{
		State = PianoFrameState.Die;
		DelayTime = PlayAnim(ANIM_DIE);
	}
}

/// <summary>
/// Stave skeleton, following the stand's pattern, but one strike animation serves both cases. The
/// state alone decides whether it ends in still or in the shake loop, and eliminate hides the
/// skeleton object.
/// </summary>
public sealed class PianoStave : MonoBehaviour
{
	const string ANIM_STILL = "still";
	const string ANIM_CLICK = "click";
	const string ANIM_STRIKE = "strike";
	const string ANIM_SHAKE = "shake";
	const string ANIM_ELIM = "eliminate";
	
	public SkeletonAnimation spine;
	public PianoStaveState State { get; private set; }
	public float DelayTime { get; private set; }
	
	void Awake()
	{
		PlayStill();
	}
	
	void Update()
	{
		if (DelayTime <= 0)
		{
			return;
		}
		
		DelayTime -= Time.deltaTime;
		if (DelayTime > 0)
		{
			return;
		}
		DelayTime = 0;
		
		switch (State)
		{
		case PianoStaveState.Click:
		case PianoStaveState.Strike_1_7:
			PlayStill();
			break;
		case PianoStaveState.Strike_8:
			PlayShake();
			break;
		case PianoStaveState.Elim:
			spine.gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}
	
	float PlayAnim(string animName, bool loop = false)
	{
		return SpineUtil.PlayAnim(spine, animName, loop);
	}
	
	public void PlayStill()
	{
		State = PianoStaveState.Still;
		DelayTime = 0f;
		PlayAnim(ANIM_STILL, true);
	}
	
	public void PlayClick()
	{
		// Uses the same enum-order guard as the stand, so the order of PianoStaveState decides
		// what a click may not interrupt.
		if (State > PianoStaveState.Click)
		{
			return;
		}
		if (State != PianoStaveState.None)
		{
			PlayStill();
		}

		State = PianoStaveState.Click;
		DelayTime = PlayAnim(ANIM_CLICK);
	}

	public void PlayStrike(bool isDead)
	{
		if (State != PianoStaveState.None)
		{
			PlayStill();
		}

		if (isDead)
		{
			State = PianoStaveState.Strike_8;
		}
		else
		{
			State = PianoStaveState.Strike_1_7;
		}
		DelayTime = PlayAnim(ANIM_STRIKE);
	}

	void PlayShake()
	{
		if (State != PianoStaveState.None)
		{
			PlayStill();
		}

		State = PianoStaveState.Shake;
		DelayTime = 0f;
		PlayAnim(ANIM_SHAKE, true);
	}
	
	public void PlayElim()
	{
		State = PianoStaveState.Elim;
		DelayTime = PlayAnim(ANIM_ELIM);
	}
}
