/*
 * Shows a caution graphic on the home button when the user has a new task. When enabled, the
 * graphic is hidden; if a task is flagged, Update waits a short delay, scales the graphic up and
 * plays its "in" clip once, then loops "still" once that clip's duration has passed. Clicking
 * while the flag is set clears it, plays "out" and sends a message to hide the new-task popup.
 */
using QuabeRex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ButtonHome : MonoBehaviour
{
    enum State
    {
        WaitingBeforeInAnimation,
        In,
        Still
    }

    public const string CAUSION_ANIM_IN = "in";
    public const string CAUSION_ANIM_STILL = "still";
    public const string CUASION_ANIM_OUT = "out";
    Button _button;
    
    public SkeletonGraphic caution;

    float _inAnimationTime;
    State _state;

    float _waitBeforeInTime = 0.25f;

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    void OnEnable()
    {
        // Zero scale keeps the graphic invisible during the delay, and for good when no task is
        // flagged.
        caution.transform.localScale = Vector3.zero;
        
        if (Singleton<GameManager>.Instance.User.NewTaskAvailable)
        {
            // Reset on each enable, since a previous run would have left the countdown below zero.
            _waitBeforeInTime = 0.25f;
            _state = State.WaitingBeforeInAnimation;
        }
        else
        {
            _state = State.Still;
        }
    }

    void Update()
    {
        switch (_state)
        {
            case State.WaitingBeforeInAnimation:
                _waitBeforeInTime -= Time.deltaTime;
                if (_waitBeforeInTime < 0)
                {
                    _state = State.In;
                    caution.transform.localScale = Vector3.one;
                    caution.AnimationState.SetAnimation(0, CAUSION_ANIM_IN, false);
                    // The clip length becomes the In countdown; for example, a 0.5 s clip switches
                    // to "still" about 0.5 s later.
                    _inAnimationTime = caution.AnimationState.GetCurrent(0).Animation.Duration;
                }
                break;
            case State.In:
                _inAnimationTime -= Time.deltaTime;
                if (_inAnimationTime < 0)
                {
                    _state = State.Still;
                    caution.AnimationState.SetAnimation(0, CAUSION_ANIM_STILL, true);
                }
                break;
            case State.Still:
                break;
        }
    }

    public void OnClick()
    {
        if (Singleton<GameManager>.Instance.User.NewTaskAvailable &&
            caution.AnimationState != null)
        {
            Singleton<GameManager>.Instance.User.NewTaskAvailable = false;
            caution.AnimationState.SetAnimation(0, CUASION_ANIM_OUT, false);
            ModelBinder<string>.Invoke("HIDE_NEW_TASK_POPUP");
        }
    }
}
