/*
 * Drives a wandering map character through a timed state machine: Update counts down _lastTime for
 * the current ActionState and, when it runs out, either enters a fixed follow-up state or calls
 * RandomNextAction, which alternates between walking to another idle point and a stationary action
 * there. SetState is the only place that starts a clip and sets the countdown, and UpdateAnimDir
 * picks which of the four directional skeletons is visible. Start wires the hop status and map
 * change events, runs Init and applies the current status. A non-Normal status pauses and hides
 * the character, and a map change reruns InitNPC.
 */
using QuabeRex;
using QuabeRex.Actions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;

public class GuitarNPCController : MapSortingOrderItem
{
    /// <summary>
    /// Hide is the starting value and has no branch in Update, so nothing advances until InitNPC
    /// picks a first action.
    /// </summary>
    public enum ActionState
    {
        Hide = 1,

        StandPlay,
        SitPlay,

        Walk,
        
        SitStill,

        Think,

        Sit,

        Stand,

        ClickFeedback
    }
    /// <summary>
    /// Walk targets. InitNPC places the character at index 0, so at least one entry is required. A
    /// point whose GameObject is named "sit" turns the stationary action into sitting instead of
    /// thinking.
    /// </summary>
    public Transform[] idlePoints;
    public GameObject NPCObj;
    public GameObject NPCCollider;
    public Transform speakPoint;
    public SkeletonAnimation NPCLeftUp;
    public SkeletonAnimation NPCRightUp;
    public SkeletonAnimation NPCRight;
    public SkeletonAnimation NPCLeft;

    private SkeletonAnimation _currentAnim;

    /// <summary>
    /// Setting this shows only the matching one of the four skeletons and hides the rest, so every
    /// SetAnimation call goes to the visible one. A value matching none of them hides all four.
    /// </summary>
    private SkeletonAnimation CurrentAnim
    {
        get
        {
            return _currentAnim;
        }
        set
        {
            NPCLeft.gameObject.SetActive(NPCLeft == value);
            NPCLeftUp.gameObject.SetActive(NPCLeftUp == value);
            NPCRight.gameObject.SetActive(NPCRight == value);
            NPCRightUp.gameObject.SetActive(NPCRightUp == value);
            _currentAnim = value;
        }
    }


    private ActionState _currentState = ActionState.Hide;

	private Vector3 _moveDir = Vector3.zero;

    private int _currentPosIndex;
    /// <summary>
    /// Clip names looked up in the skeleton data. InitNPC reads the durations of four of them, so
    /// those four must exist there.
    /// </summary>
    private string _standPlayAnim = "yanzou";
    private string _sitPlayAnim = "zuo_yanzou";
    private string _thinkAnim = "sikao";
    private string _walkAnim = "zou";
    private string _sitStartAnim = "zuo";
    private string _sitLoopAnim = "zuo_moren";
    private string _standAnim = "qi";
    private string _clickFeedBackAnim = "zhaoshou";

    private string[] _clickFeedbackTexts = new string[] { "sb.Tap_on_Carlos_1", "sb.Tap_on_Carlos_2", "sb.Tap_on_Carlos_3" };

    private float _walkspeed = 1.0f;

    /// <summary>
    /// Fallback durations. InitNPC replaces the play, think, sit and stand values with real clip
    /// lengths, while the sit-still and click feedback times stay as written. The play time serves
    /// both standing and sitting play.
    /// </summary>
    private float _PlayAnimTime = 2f;
    private float _thinkAnimTime = 6.3f;
    private float _sitAnimTime = 0.9f;
    private float _standAnimTime = 0.8f;
    private float _sitStillTime = 8f;
    private float _clickFeedBackTime = 4.2f;

    /// <summary>
    /// Seconds left in the current state; set by SetState and counted down in Update.
    /// </summary>
    private float _lastTime;

    private bool _isPause;

    private SpeechBubble _bubble = null;
    /// <summary>
    /// Created at speakPoint on first use and then cached. It returns null and logs when speakPoint
    /// is unset, so callers check for null.
    /// </summary>
    private SpeechBubble bubble
    {
        get
        {
            if (_bubble == null)
            {
                if(null == speakPoint)
                {
                    Tracker.Instance.TrackTechLog("GuitarNPC : speakPoint cannot found!");
                    return null;
                }
                _bubble = speakPoint.gameObject.Bubble<SpeechBubble>();
            }
            return _bubble;
        }
    }

    /// <summary>
    /// When no map is current, neither the events nor the click handler are registered. Otherwise
    /// the present hop status is applied at once, so the character starts paused if needed.
    /// </summary>
    private void Start()
    { 
        if(null == MapManager.Current)
        {
            return;
        }
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
        Init();
        OnHopEnvStatusChange(HopEnvController.Current.Status);
    }

    void OnMapChange()
    {
        InitNPC();
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
    }

    public void Init()
    {
        if(null == MapManager.Current)
        {
            return;
        }

        EventTriggerListener listener = EventTriggerListener.Get(NPCCollider);
        listener.onDown += OnPointerDown;

        InitNPC();
    }

    private void InitNPC()
    {
        // Durations come from the left-facing skeleton's data and are used for whichever skeleton
        // is visible later.
        CurrentAnim = NPCLeft;
        _PlayAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_standPlayAnim).Duration;
        _thinkAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_thinkAnim).Duration;
        _sitAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_sitStartAnim).Duration;
        _standAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_standAnim).Duration;

        // _currentState is not reset here, so after a map change RandomNextAction still sees the
        // previous state when it chooses the first action.
        _currentPosIndex = 0;
        NPCObj.transform.position = idlePoints[_currentPosIndex].position;
        RandomNextAction();
    }
    
    private void OnHopEnvStatusChange(HopEnvStatus status)
    {
        SetPause(status != HopEnvStatus.Normal);
    }

    /// <summary>
    /// Hiding NPCObj and stopping Update together freeze the timers, so the countdown resumes where
    /// it stopped once the status returns to Normal.
    /// </summary>
    private void SetPause(bool pause)
    {
        _isPause = pause;

        NPCObj.SetActive(!_isPause);
    }

    private void SetState(ActionState state)
    {
        // Re-entering the current state is ignored. A click during ClickFeedback, or a second
        // success call during play, does not restart the clip or the timer.
        if(state == _currentState)
        {
            return;
        }
        _currentState = state;

        switch (_currentState)
        {
            case ActionState.StandPlay:
                CurrentAnim.AnimationState.SetAnimation(0, _standPlayAnim, false);
                _lastTime = _PlayAnimTime;
                break;
            case ActionState.SitPlay:
                CurrentAnim.AnimationState.SetAnimation(0, _sitPlayAnim, false);
                _lastTime = _PlayAnimTime;
                break;
            case ActionState.Think:
                CurrentAnim.AnimationState.SetAnimation(0, _thinkAnim, false);
                _lastTime = _thinkAnimTime;
                break;
            case ActionState.Walk:
                CurrentAnim.AnimationState.SetAnimation(0, _walkAnim, true);
                // Walk time is distance over speed: a target 3 units away at speed 1 gives 3
                // seconds. _currentPosIndex must already name the target.
                _lastTime = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).magnitude / _walkspeed;
                break;
            case ActionState.SitStill:
                CurrentAnim.AnimationState.SetAnimation(0, _sitLoopAnim, true);
                _lastTime = _sitStillTime;
                break;
            case ActionState.Sit:
                CurrentAnim.AnimationState.SetAnimation(0, _sitStartAnim, false);
                _lastTime = _sitAnimTime;
                break;
            case ActionState.Stand:
                CurrentAnim.AnimationState.SetAnimation(0, _standAnim, false);
                _lastTime = _standAnimTime;
                break;
            case ActionState.ClickFeedback:
                // Picks one of the three text keys at random, and the bubble speaks before the
                // feedback clip starts.
                int feedbackIndex = LorsaNix.GetRandomInt(0, _clickFeedbackTexts.Length - 1);
                string feedbackText = _clickFeedbackTexts[feedbackIndex];
                if (null != bubble)
                {
                    bubble.Speak(0f, feedbackText, true, false);
                }
                else
                {
                    Tracker.Instance.TrackTechLog("GuitarNPC : bubble == null");
                }
                CurrentAnim.AnimationState.SetAnimation(0, _clickFeedBackAnim, false);
                _lastTime = _clickFeedBackTime;
                break;
            default:
                // Covers Hide, for which Update has no countdown.
                _lastTime = 0f;
                break;
        }
    }
    private void Update()
    {
        // While paused, nothing moves and no timer advances.
        if(_isPause)
        {
            return;
        }

        if(null == MapManager.Current)
        {
            return;
        }

        switch (_currentState)
        {
            case ActionState.StandPlay:
            case ActionState.SitPlay:
            case ActionState.Think:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0f)
                {
                    RandomNextAction();
                }
                break;
            case ActionState.Walk:
                // The step is speed times frame time and can overshoot, so the position is snapped
                // onto the target once the timer ends.
                NPCObj.transform.position += _walkspeed * Time.deltaTime * _moveDir;
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0f)
                {
                    if(_currentPosIndex < 0 || _currentPosIndex >= idlePoints.Length)
                    {
                        return;
                    } 
                    NPCObj.transform.position = idlePoints[_currentPosIndex].position;
                    RandomNextAction();
                }
                break;
            case ActionState.SitStill:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0f)
                {
                    RandomNextAction();
                }
                break;
            case ActionState.Sit:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0f)
                {
                    // Sit always leads into the sitting loop. Only SitStill, not Sit, returns to
                    // RandomNextAction.
                    SetState(ActionState.SitStill);
                }
                break;
            case ActionState.Stand:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0f)
                {
                    // The target was already chosen in RandomNextAction before Stand began, so
                    // only the direction is computed here after standing up.
                    _moveDir = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).normalized;
                    UpdateAnimDir();
                    SetState(ActionState.Walk);
                }
                break;
            case ActionState.ClickFeedback:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0f)
                {
                    RandomNextAction();
                }
                break;
        }
    }

    void OnPointerDown(GameObject go)
    {
        // A click always switches to the left-facing skeleton before reacting.
        CurrentAnim = NPCLeft;
        SetState(ActionState.ClickFeedback);
    }

    private void RandomNextAction()
    {
        // Follow-up rules: after sitting still, thinking or click feedback the character always
        // moves, and after walking it always does a stationary action at the arrival point. After
        // Hide or either play state, the choice is random.
        int randomActionIndex = LorsaNix.GetRandomInt(0, 1);
        if (_currentState == ActionState.SitStill || _currentState == ActionState.Think || _currentState == ActionState.ClickFeedback)
        {
            randomActionIndex = 0;
        }
        else if(_currentState == ActionState.Walk)
        {
            randomActionIndex = 1;
        }

        if(0 == randomActionIndex)
        {
            // Collects every index except the current one so the walk goes elsewhere: with four
            // points and index 2, the candidates are 0, 1 and 3.
            List<int> validPosIndexList = new List<int>();
            for (int i = 0;i < idlePoints.Length;i++)
            {
                if(i == _currentPosIndex)
                {
                    continue;
                }
                validPosIndexList.Add(i);
            }
            if (validPosIndexList.Count > 0)
            {
                randomActionIndex = LorsaNix.GetRandomInt(0, validPosIndexList.Count - 1);
                _currentPosIndex = validPosIndexList[randomActionIndex];

            }
            else
            {
                // With fewer than two points the index stays unchanged, so the following walk has
                // zero length and ends on the next frame.
                BelraNo.LogError("There is not vaild point, currentIndex : " + _currentPosIndex);
            }

            // From sitting, the stand-up clip plays first; Update then aims the character and
            // starts the walk.
            if (_currentState == ActionState.SitStill)
            {
                SetState(ActionState.Stand);
            }
            else
            {
                _moveDir = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).normalized;
                UpdateAnimDir();
                SetState(ActionState.Walk);
            }

        }
        else
        {
            // At a "sit" point the character faces the point's forward direction and sits; at any
            // other point it plays the think clip facing left.
            if (idlePoints[_currentPosIndex].name == "sit")
            {
                _moveDir = idlePoints[_currentPosIndex].forward;
                UpdateAnimDir();
                SetState(ActionState.Sit);
            }
            else
            {
                CurrentAnim = NPCLeft;
                SetState(ActionState.Think);
            }
            
        }
    }
    
    private void UpdateAnimDir()
    {
        // Rotating by -45 degrees about Y puts each world axis in the middle of a quadrant. +x
        // becomes (0.71, 0, 0.71) and picks NPCRightUp, +z picks NPCLeftUp, -x picks NPCLeft and
        // -z picks NPCRight. A zero vector picks NPCRightUp, and y is ignored.
        Vector3 rotate = RotateRound(_moveDir, Vector3.zero, Vector3.up, -45.0f);
        if(rotate.x >= 0f)
        {
            if (rotate.z >= 0f)
            {
                CurrentAnim = NPCRightUp;
            }
            else
            {
                CurrentAnim = NPCRight;
            }
        }
        else
        {
            if(rotate.z >= 0f)
            {
                CurrentAnim = NPCLeftUp;
            }
            else
            {
                CurrentAnim = NPCLeft;
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
    }

    /// <summary>
    /// Editor menu action that refills idlePoints from the children of a child named "Point", in
    /// hierarchy order. When that child is missing, Transform.Find returns null and the next line
    /// fails.
    /// </summary>
    [ContextMenu("自动挂上Point")]
    public void AutoFindDuckPoints()
    {
        Transform points = transform.Find("Point");
        int size = points.childCount;
        idlePoints = new Transform[size];
        for (int i = 0; i < size; i++)
        {
            idlePoints[i] = points.GetChild(i);
        }
    }
    /// <summary>
    /// Rotates position about center by angle degrees around axis. With a zero center, this is
    /// simply the rotation of the vector.
    /// </summary>
    public static Vector3 RotateRound(Vector3 position, Vector3 center, Vector3 axis, float angle)
    {
        return Quaternion.AngleAxis(angle, axis) * (position - center) + center;
    }

    /// <summary>
    /// Returns this object's transform position rather than NPCObj's.
    /// </summary>
    public override Vector3 CheckPositon()
    {
        return transform.position;
    }

    public override void SetOrder(int order)
    {
        
    }

    /// <summary>
    /// Sitting or mid-sit switches to the seated play clip, and anything else to the standing one.
    /// During a walk this stops the character where it is. When the play time ends,
    /// RandomNextAction chooses at random again.
    /// </summary>
    public void PlayLevelSucceedAnim()
    {
        switch (_currentState)
        {
            case ActionState.SitStill:
            case ActionState.Sit:
                SetState(ActionState.SitPlay);
                break;
            default:
                SetState(ActionState.StandPlay);
                break;
        }
    }
}
