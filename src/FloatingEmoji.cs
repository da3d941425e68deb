/*
 * A pooled emoji bubble that follows an actor's head, waits out a delay, plays one of five Spine
 * animations for a set time, then returns itself to the pool. AddToActor creates it in the Hided
 * state. Show stores the type, timing, offset and loop flag and starts the delay. LateUpdate
 * counts down each frame and places the bubble at the followed transform plus the offset. SetState
 * turns on the chosen animation or pools the object.
 */
using UnityEngine;

public class FloatingEmoji : MonoBehaviour
{
    [SerializeField]
    Spine.Unity.SkeletonAnimation _happy;

    [SerializeField]
    Spine.Unity.SkeletonAnimation _angry;

    [SerializeField]
    Spine.Unity.SkeletonAnimation _sleeping;

    [SerializeField]
    Spine.Unity.SkeletonAnimation _surprise;

    [SerializeField]
    Spine.Unity.SkeletonAnimation _fire;

    public enum State
    {
        Delaying,
        Showing,
        Hided,
    }

    bool _pause = false;

    State _state;

    float _delay;
    float _showTime;
    bool _loop;
    Vector3 _offset;
    FloatEmojiType _emojiType;


    MapCharactorObject _belongToActor;

    Transform _followedTrans;

    /// <summary>
    /// If the actor has no headRoot, _followedTrans is not assigned here, and LateUpdate then pools
    /// the object.
    /// </summary>
    public static FloatingEmoji AddToActor(MapCharactorObject charactor)
    {
        var emoji = AssetUtility.InstantiatePrefab("HopEnv/MapFloatingEmoji").GetComponent<FloatingEmoji>();
        emoji._belongToActor = charactor;

        if (charactor.headRoot != null)
            emoji._followedTrans = charactor.headRoot.transform;

        emoji._state = State.Hided;

        return emoji;
    }

    public void Show(FloatEmojiType emojiType, float showTime, Vector3 offset, float delay = 0, bool loop = true)
    {
        _emojiType = emojiType;
        _showTime = showTime;
        _offset = offset;
        _delay = delay;
        _loop = loop;
        _pause = false;

        // The loop flag goes on the Spine component here and is also passed to SetAnimation when
        // showing starts.
        this.GetCurAnimation().loop = loop;
        
        // With the default delay of 0, SetState moves straight on to Showing in the same call.
        this.SetState(State.Delaying);
    }

    /// <summary>
    /// Any type not listed returns null.
    /// </summary>
    public Spine.Unity.SkeletonAnimation GetCurAnimation()
    {
        switch (_emojiType)
        {
            case FloatEmojiType.Angry:
                return _angry;

            case FloatEmojiType.Happy:
                return _happy;

            case FloatEmojiType.Sleeping:
                return _sleeping;

            case FloatEmojiType.Surprise:
                return _surprise;

            case FloatEmojiType.Fire:
                return _fire;
        }

        return null;
    }

    void HideAllAnimation()
    {
        _happy.gameObject.SetActive(false);
        _angry.gameObject.SetActive(false);
        _sleeping.gameObject.SetActive(false);
        _surprise.gameObject.SetActive(false);
        _fire.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        // Without a follow target there is nothing to position against, so the bubble ends.
        if(_followedTrans == null)
        {
            this.SetState(State.Hided);
            return;
        }

        switch (_state)
        {
            case State.Delaying:
                // For example, a delay of 0.5 at 60 fps reaches zero after about 30 frames.
                _delay -= Time.deltaTime;
                if(_delay <= 0)
                {
                    this.SetState(State.Showing);
                }
				break;
            case State.Showing:
                _showTime -= Time.deltaTime;
				transform.position = _followedTrans.position + _offset;
                if(_showTime <= 0)
                {
                    this.Hide();
                }
                break;
            case State.Hided:
                AssetUtility.PoolDestroy(gameObject);
				break;
		}
		// Runs in every state, so the bubble also stays with the head while it is delaying.
		transform.position = _followedTrans.position + _offset;
	}

    public void Hide()
    {
        this.SetState(State.Hided);
    }

    void SetState(State s)
    {
        _state = s;
        switch (_state)
        { 
            case State.Delaying:
                // Turns off all five so that only the one enabled in Showing is visible.
                HideAllAnimation();

				if(_delay <= 0)
                {
                    this.SetState(State.Showing);
                }
				break;
            case State.Showing:

				var anim = this.GetCurAnimation();

                anim.gameObject.SetActive(true);

                // Clears track 0 first, so a bubble shown again restarts from the beginning.
                anim.AnimationState.ClearTrack(0);
                anim.AnimationState.SetAnimation(0, "animation", _loop);
				break;
            case State.Hided:
				AssetUtility.PoolDestroy(gameObject);
				break;
        }
    }

    public void PauseOrResume(bool pause)
    {
        // Does nothing when the state is already the one requested.
        if(!IsHided() && _pause != pause)
        { 
            _pause = pause;
            gameObject.SetActive(!_pause);
        }
    }

    public bool IsHided()
    {
        return _state == State.Hided;
    }
}
