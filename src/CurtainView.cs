/*
 * Drives a curtain through four states, Opend, Closed, Opening and Closing, playing each state's
 * animation on both the curtain and its shadow skeleton. A transition state ends when its
 * animation completes or when Update sees the animation's length elapse. Update also writes the
 * model's isOpen every frame. Shake plays a short reaction no more than once every 0.2 seconds.
 */
using UnityEngine;
using Spine.Unity;
using System;
using Random = UnityEngine.Random;

public class CurtainView : ItemView
{
    public enum State
    {
        Opend,
        Closed,
        Opening,
        Closing,
    }

    public const string ANIM_NAME_CLOSED = "still_1";
    public const string ANIM_NAME_OPENED = "still_2";

    public const string ANIM_NAME_CLOSING = "close";
    public const string ANIM_NAME_OPENING = "open";

    public const string ANIM_AFFECTED_CLOSED = "shank_1";
    public const string ANIM_AFFECTED_OPENED = "shank_2";

    private const float MIN_TIME_BETWEEN_SHAKE = 0.2f;

    [SerializeField]
    SkeletonAnimation shadowAnim;

    float _lastShakeTimePoint;
    float _stateTime;

    State _state;


    protected override void InitView()
    {
        base.InitView();

        // The initial state comes straight from the model, with no transition animation.
        if ((model as CurtainModel).isOpen)
        {
            SetState(State.Opend);
        }
        else
        {
            SetState(State.Closed);
        }
    }

	public void AdjustZOrder(Grid grid)
    {
        var pos = transform.localPosition;
        pos.z = grid.GetZOrder(model.row, model.col);
        transform.localPosition = pos;
    }

    public override void OnAnimCompleteDelegate(Spine.TrackEntry trackEntry)
    {
        base.OnAnimCompleteDelegate(trackEntry);

        switch (_state)
        {
            case State.Closing:
                SetState(State.Closed);
                break;
            case State.Opening:
                SetState(State.Opend);
                break;
        }
    }

    void Update()
    {
        _stateTime += Time.deltaTime;

        // The model reports the target side as soon as a transition starts: Opening already counts
        // as open, and Closing as closed.
        switch (_state)
        {
            case State.Closed:
                (model as CurtainModel).isOpen = false;
                break;

            case State.Closing:
                (model as CurtainModel).isOpen = false;
                // Either this timer or OnAnimCompleteDelegate ends the transition, whichever comes
                // first.
                if (_stateTime >= 1.267f)       //animation "close" is 1.267s
                {
                    SetState(State.Closed);
                }
                break;

            case State.Opend:
                (model as CurtainModel).isOpen = true;
                break;

            case State.Opening:
                (model as CurtainModel).isOpen = true;
                if (_stateTime >= 1.533f)       //animation "open" is 1.533s
                {
                    SetState(State.Opend);
                }
                break;
        }
    }

    public void SwitchState()
    {
        // Closing switches straight to Opening and Opening to Closing; SetState resets the state
        // timer.
        if (_state == State.Closed || _state == State.Closing)
        {
            SetState(State.Opening);
        }
        else
        {
            SetState(State.Closing);
        }
        SoundManager.Instance.PlaySoundCurtains();
    }

    void SetState(State s)
    {
        _stateTime = 0;
        _state = s;

        switch (_state)
        {
            case State.Closed:
                ShowAnimWithShadow(ANIM_NAME_CLOSED);
                break;
            case State.Closing:
                ShowAnimWithShadow(ANIM_NAME_CLOSING);
                break;
            case State.Opend:
                ShowAnimWithShadow(ANIM_NAME_OPENED);
                break;
            case State.Opening:
                ShowAnimWithShadow(ANIM_NAME_OPENING);
                break;
        }
    }

    void ShowAnimWithShadow(string aniName) {
        ShowAnim(aniName, false, 0f, true);
        // Clearing the name first makes the assignment below start the animation even when it has
        // the same name as before.
        shadowAnim.AnimationName = null;
        shadowAnim.loop = false;
        shadowAnim.AnimationName = aniName;
    }

    public void Shake(bool onlyWhenClosed)
    {
        // Example: shakes at 1.0 s and 1.15 s play only the first, and one at 1.25 s plays again.
        // The time stamp updates even during Opening or Closing, when nothing plays.
        if (Time.realtimeSinceStartup - _lastShakeTimePoint > MIN_TIME_BETWEEN_SHAKE)
        {
            _lastShakeTimePoint = Time.realtimeSinceStartup;

            if (_state == State.Closed)
            {
                ShowAnimWithShadow(ANIM_AFFECTED_CLOSED);
            }
            else if (_state == State.Opend && !onlyWhenClosed)
            {
                ShowAnimWithShadow(ANIM_AFFECTED_OPENED);
            }
        }
    }
}
