/*
 * Presents a directional collector that counts incoming hits, fills a progress animation and then
 * runs. Each HP change calls AddTarget, which plays the collect animation and particles and, after
 * a half-second coroutine delay, sets a new target time on a frozen Spine progress track.
 * LateUpdate moves that track toward the target over PROGRESS_GROWING_TIME and marks the element
 * ready to run once the count is complete and the bar is full. LateUpdate also counts down the
 * remaining times kept by CorrectFlyTime, which adjusts a requested flight time against those
 * already in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class ElementLawnmower : Element {

	[System.Serializable]
	public struct ParticleConfig
	{
		[SerializeField]
		bool setColorBaseElementColor;
		[SerializeField]
		ParticleSystem par;

		public void SetColor(Color color)
		{
			// Replaces only red, green and blue of the start color, keeping its existing alpha;
			// nothing changes when the flag is off.
			if (setColorBaseElementColor)
			{
				ParticleSystem.MainModule module = par.main;
				module.startColor = new ParticleSystem.MinMaxGradient(new Color(color.r, color.g, color.b,
					module.startColor.color.a));
			}
		}

		public void Play()
		{
			par.Play();
		}
	}

	public const string SKIN_NAME_RED = "Cart_1";
    public const string SKIN_NAME_BLUE = "Cart_2";
    public const string SKIN_NAME_GREEN = "Cart_3";
    public const string SKIN_NAME_YELLOW = "Cart_4";
    public const string SKIN_NAME_PURPLE = "Cart_5";
    public const string SKIN_NAME_PROWN = "Cart_6";
    public const string SKIN_NAME_PINK = "Cart_7";

    // general animation
    public const string ANIM_NAME_GROGRESS_GROWING = "plus";
    public const string ANIM_NAME_RUNNING = "go";
    public const string ANIM_NAME_CLICK = "click";
    // type of collect animation
    public const string ANIM_NAME_COLLECT = "collect";
 

    public const float GROGRESS_ANIM_TIME = 2f;  // 整个动画时间
    public const float DELAY_TIME_BEFORE_RUN = 0.3f;
    public const float PROGRESS_GROWING_TIME = 0.6f;

    public const float FLY_TIME_MIN = 0.7f;
    public const float FLY_TIME_MAX = 1.5f;
    public const float ELIMINATE_GAP_TIME = 0.08f;

    public const float DELAY_TIME_ADDPROGRESS = 0.5f;
    public const float VACUUM_LEAD_CELLCOUND = 1.6f;         // collect effect needs 2~3 flame is ready，so find elements must be earlier ElementExtension.VACUUM_LEAD_CELLCOUND
	// run move
	public const float AVERAGE_TIME_ONE_CELL = 0.2f;
	public const float MIN_RUN_TIME = 0.6f;
	public const float MAX_RUN_TIME = 1.6f;
    // 收集完成，延迟animation
    public const float RECIEVE_DELAYTIME_DOWN = 0.8f;

    public const int PRE_LOCK_CELL_MOVE_COUNT = 3;


    [HideInInspector]
    public int targetCount;
    [HideInInspector]
    public int currentCount;

    [HideInInspector]
    public bool ReadToRun;

    [SerializeField]
    SkeletonAnimation _leftAnim;
    [SerializeField]
    SkeletonAnimation _rightAnim;
    [SerializeField]
    SkeletonAnimation _upAnim;
    [SerializeField]
    SkeletonAnimation _downAnim;

    [SerializeField]
    private Transform _collectParticleTrans;
    [SerializeField]
    private Transform _runParticleTrans;

    [SerializeField]
    private ParticleConfig[] _collectParticles;
    [SerializeField]
    private ParticleConfig[] _runParticles;

    /// <summary>
    /// Track time where the current fill started, the track time it moves to, and seconds spent
    /// moving; LateUpdate interpolates between the first two by the third.
    /// </summary>
    float _progressTimePointBeforeGrowing;
    float _progressTimePointTarget;
    float _progressGrowPassTime;

    /// <summary>
    /// Built on first use and shared by every lawnmower.
    /// </summary>
    static Dictionary<ElementColor, Color> _particleColor;

    Spine.TrackEntry _progressAnimTrackEntry;
	public AnimationCurve moveSpeedCurve;
	[HideInInspector]
    public Vector3 jellyFlyOffset;

    public ElementLawnmower()
    {
    }


    public override void OnHPChange()
    {
        AddTarget();
    }
    protected override void InitView()
    {
        foreach(var item in _collectParticles)
        {
            item.SetColor(GetParticleColor(element.color));
        }
        foreach(var item in _runParticles)
        {
            item.SetColor(GetParticleColor(element.color));
        }

        ReadToRun = false;
        targetCount = model.hp;

        // Each direction activates its own skeleton, makes it the _anim used for playback, and
        // sets the jelly fly offset and particle anchors; Right also negates the x scale,
        // mirroring the element.
        switch (element.direction)
        {
            case QuabeRex.Utils.Direction.Up:
                _anim = _upAnim;
                _upAnim.gameObject.SetActive(true);
                jellyFlyOffset = new Vector3(0, 0.1f, 0);

                _collectParticleTrans.localPosition = new Vector3(0, 0.05f, 0);
                _runParticleTrans.localPosition = new Vector3(0, 0.05f, 0);

                break;
            case QuabeRex.Utils.Direction.Down:
                _anim = _downAnim;
                _downAnim.gameObject.SetActive(true);
                jellyFlyOffset = new Vector3(0, 0.35f, 0);
                _collectParticleTrans.localPosition = new Vector3(0, ElementLawnmower.DELAY_TIME_BEFORE_RUN, 0);
                _runParticleTrans.localPosition = new Vector3(0, ElementLawnmower.DELAY_TIME_BEFORE_RUN, 0);
                break;
            case QuabeRex.Utils.Direction.Left:
                _anim = _leftAnim;
                _leftAnim.gameObject.SetActive(true);
                jellyFlyOffset = new Vector3(0.2f - 0.17f, 0.25f, 0f);
                _collectParticleTrans.localPosition = new Vector3(0.18f, ElementLawnmower.DELAY_TIME_BEFORE_RUN, 0);
                _runParticleTrans.localPosition = new Vector3(0.15f, ElementLawnmower.DELAY_TIME_BEFORE_RUN, 0);
                break;
            case QuabeRex.Utils.Direction.Right:
                _anim = _rightAnim;
                _rightAnim.gameObject.SetActive(true);
                transform.localScale = new Vector3(-1f * transform.localScale.x, transform.localScale.y, transform.localScale.z);
                jellyFlyOffset = new Vector3(0.05f - 0.13f, 0.25f, 0f);
                _collectParticleTrans.localPosition = new Vector3(0.15f, ElementLawnmower.DELAY_TIME_BEFORE_RUN, 0);
                _runParticleTrans.localPosition = new Vector3(0.15f, ElementLawnmower.DELAY_TIME_BEFORE_RUN, 0);
                break;
            default:
                MTDebug.LogError("lawnmower not support direction:" + element.direction);
                break;
        }

        base.InitView();

        this._needToPlayStillAfterClick = true;
        // The progress animation sits on track 1 frozen at time 0: with TimeScale 0 Spine does not
        // advance it, so the fill moves only through TrackTime writes in FullProgress and
        // LateUpdate.
        _progressAnimTrackEntry =  _anim.AnimationState.SetAnimation(1, ElementLawnmower.ANIM_NAME_GROGRESS_GROWING, false);
        _progressAnimTrackEntry.TimeScale = 0;
        _progressAnimTrackEntry.TrackTime = 0;
        _progressGrowPassTime = 0f;
	}
	protected override void UpdateAnimSkin(string animName, bool loop = false, float startTime = 0f)
    {
        SetAnimSkin("Cart_" + (int)element.color, animName,loop, startTime);
	}
    public void FullProgress()
    {
        // Jumps the bar to its end and marks growth finished so LateUpdate stops interpolating;
        // counts and ReadToRun are left unchanged.
        _progressAnimTrackEntry.TrackTime = GROGRESS_ANIM_TIME;
        _progressGrowPassTime = PROGRESS_GROWING_TIME;
    }
    public override void ShowClickAnim()
    {
        ShowAnim(ANIM_NAME_CLICK);
    }

    static Color GetParticleColor(ElementColor eleColor)
    {
        if(_particleColor==null)
        {
            _particleColor = new Dictionary<ElementColor, Color>();
            _particleColor.Add(ElementColor.Red, new Color(1f, 98 / 255f, 64 / 255f));
            _particleColor.Add(ElementColor.Blue, new Color(67 / 255f, 191 / 255f, 236 / 255f));
            _particleColor.Add(ElementColor.Green, new Color(157 / 255f, 232 / 255f, 38 / 255f));
            _particleColor.Add(ElementColor.Yellow, new Color(254 / 255f, 205 / 255f, 0 / 255f));
            _particleColor.Add(ElementColor.Purple, new Color(225 / 255f, 88 / 255f, 238 / 255f));
            _particleColor.Add(ElementColor.Brown, new Color(250 / 255f, 156 / 255f, 11 / 255f));
            _particleColor.Add(ElementColor.Pink, new Color(1f, 150 / 255f, 207 / 255f));
        }

        Color color = Color.white;
        _particleColor.TryGetValue(eleColor, out color);

        return color;
    }

    public void AddTarget()
    {
        // Ignored when no hits are needed or the count is already full, so further HP changes
        // after filling do nothing.
        if (targetCount <= 0 || currentCount >= targetCount)
        {
            return;
        }

        ShowAnim(ANIM_NAME_COLLECT);

        currentCount++;

        // On the final hit the model is left at 1 HP and made invincible.
        if (currentCount == targetCount)
        {
            model.hp = 1;
            model.isInvincible = true;
        }

        SoundManager.Instance.PlaySoundLanwmower(SoundManager.LawnmowerSoundType.Chargging);

        ShowCollectJellyEffect();

        // add progress is after collect
        StartCoroutine(DelayAddProgress());
    }

    IEnumerator DelayAddProgress()
    {
        yield return new WaitForSeconds(DELAY_TIME_ADDPROGRESS);

        // The target is the filled fraction of the 2s animation, e.g. 2 of 5 hits gives 0.8s;
        // growth starts from wherever the track sits now, even partway through an earlier fill.
        _progressTimePointTarget = (float)currentCount / targetCount * GROGRESS_ANIM_TIME;
        _progressGrowPassTime = 0;
        _progressTimePointBeforeGrowing = _progressAnimTrackEntry.TrackTime;
    }
    private void ShowCollectJellyEffect()
    {
        _collectParticleTrans.gameObject.SetActive(true);
        foreach (var item in _collectParticles)
        {
            item.Play();
        }
    }
    public void ShowRunEffect()
    {
        _runParticleTrans.gameObject.SetActive(true);

        foreach (var item in _runParticles)
        {
            item.Play();
        }
    }
    void LateUpdate()
    {
        {
            // Counts down each stored flight time and drops finished ones; the next node is read
            // before a removal so the walk continues.
            var next = _curFlyTimes.First;
            while (next != null)
            {
                next.Value -= Time.deltaTime;
                var cur = next;
                next = next.Next;
                if (cur.Value <= 0)
                {
                    _curFlyTimes.Remove(cur);
                }
            }
        }
        // While growing, TrackTime moves linearly from start to target, e.g. from 0.4 to 0.8 it is
        // at 0.6 after 0.3s of 0.6s.
        if (_progressGrowPassTime < PROGRESS_GROWING_TIME)
        {
            _progressGrowPassTime += Time.deltaTime;
            // The last step is clamped to PROGRESS_GROWING_TIME so the track lands exactly on the
            // target and later frames skip this block.
            if (_progressGrowPassTime >= PROGRESS_GROWING_TIME)
            {
                _progressGrowPassTime = PROGRESS_GROWING_TIME;

                // Ready only when every hit is counted and the target is the full 2s, e.g. 5 of 5
                // gives exactly 2.0.
                if (currentCount == targetCount && _progressTimePointTarget >= GROGRESS_ANIM_TIME)
                {
                    ReadToRun = true;
                    ShowShakeAnim();
                }
            }

            _progressAnimTrackEntry.TrackTime = _progressTimePointBeforeGrowing
                + (_progressTimePointTarget - _progressTimePointBeforeGrowing) * _progressGrowPassTime / PROGRESS_GROWING_TIME;

        }
    }


    public void Over()
    {
        DestroySelf();
    }



    public void FullProgressValue()
    {
        // Sets the count one short and adds a hit so the full-count path runs: e.g. target 4 gives
        // count 3, then 4, HP 1 and invincible, and the bar fills after the delay.
        currentCount = targetCount - 1;
        AddTarget();
    }

    public void ShowRunAnim()
    {
        SoundManager.Instance.PlaySoundLanwmower(SoundManager.LawnmowerSoundType.Trigger);
        ShowAnim(ANIM_NAME_RUNNING);
        // Clearing track 1 removes the frozen progress animation once running starts.
        _anim.AnimationState.ClearTrack(1);
    }

    public void CorrectFlyTime(ref float fTime)
    {
        // Walks the stored times, which stay in descending order from First because every insert
        // below keeps that order and the countdown lowers all of them equally.
        var cur = _curFlyTimes.First;
        while (cur != null)
        {
            // The first match is the largest stored time not above the request; the request is
            // pushed past it by its overshoot plus one gap, e.g. 1.2 against 1.0 gives 1.2 + 0.2 +
            // 0.08 = 1.48.
            if (fTime >= cur.Value)
            {
                fTime = fTime + ((fTime - cur.Value) / ELIMINATE_GAP_TIME + 1f) * ELIMINATE_GAP_TIME;
                // If the pushed time reaches the next larger entry, the search restarts from the
                // top with it; otherwise it goes just ahead of the match, e.g. [1.3, 1.0] with 1.1
                // gives 1.28 and [1.3, 1.28, 1.0].
                if (cur.Previous != null && fTime >= cur.Previous.Value)
                {
                    CorrectFlyTime(ref fTime);
                }
                else
                {
					_curFlyTimes.AddBefore(cur, fTime);
                }
                return;
            }
            cur = cur.Next;
        }
		cur = _curFlyTimes.Last;
		// An empty list takes the requested time unchanged.
		if (cur == null) {
			_curFlyTimes.AddLast(fTime);
			return;
		}
		// A flight shorter than every one in progress is kept if it lands at least a gap ahead of
		// the shortest, else it is moved to one gap ahead of it.
		fTime = Mathf.Min(fTime, cur.Value - ELIMINATE_GAP_TIME);
		if (fTime == _curFlyTimes.Last.Value) {
			fTime = fTime - ELIMINATE_GAP_TIME;
		}
        UnityEngine.Debug.LogError(fTime);
		_curFlyTimes.AddLast(fTime);
	}
	/// <summary>
	/// Remaining flight times in seconds, largest first, kept by CorrectFlyTime and counted down in
	/// LateUpdate.
	/// </summary>
	LinkedList<float> _curFlyTimes = new LinkedList<float>();
}
