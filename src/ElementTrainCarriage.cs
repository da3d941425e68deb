/*
 * Drives one carriage of a toy train on the grid with a per-frame state machine that plays Spine
 * clips, and owns a nested MoveController that carries it along a chain of track cells with an
 * accelerate, cruise and decelerate profile. OnClick, OnCollectTicket and InitMoveController set a
 * delay from the carriage's subType, so later carriages start their step after earlier ones.
 * Update counts time in the current state and advances the controller; when the path ends the
 * carriage rests (Still via Stoping) or, if the train model reports a win, rebuilds a path into
 * the station and goes InStation, Collect, Died. LateUpdate stretches each joint toward the next
 * carriage, and the sorting-z methods and CompareTo order carriages and joints for drawing.
 */
using UnityEngine;
using System;
using QuabeRex;
using System.Collections.Generic;

public class ElementTrainCarriage : Element, IComparable<ElementTrainCarriage>
{
    /// <summary>
    /// Z spacing step: a carriage gets Z_TOP + MIN_Z_OFFSET * index * 2, so index 3 gives -0.05 +
    /// 0.0006 = -0.0494, leaving one step between neighbours for joints.
    /// </summary>
    public const float MIN_Z_OFFSET = 0.0001f;
    public const float Z_TOP = -0.05f;


    public const string ANIM_NAME_ARRIVED = "arrived";
    public const string ANIM_NAME_SHOW0 = "show";
    public const string ANIM_NAME_FLYING = "flying";

    /// <summary>
    /// Clip names are built as prefix + direction suffix, and turn clips join two suffixes with
    /// "_", e.g. "go_" + "ce" + "_" + "up" gives "go_ce_up".
    /// </summary>
    public const string ANIM_NAME_CONNECT = "_";
    public const string ANIM_NAME_STILL = "still_";
    public const string ANIM_NAME_ROLLING = "go_";
    public const string ANIM_NAME_CLICK = "click_";
    public const string ANIM_NAME_COLLECT = "collect_";
    public const string ANIM_NAME_SHAKE = "shake_";
    public const string ANIM_NAME_STOP = "stop_";
    public const string ANIM_NAME_ELIMINATE = "broken_";
    public const string ANIM_NAME_HINDER = "hinder_";

    /// <summary>
    /// Direction suffixes picked by GetAnimNameBaseOnDirection; left-pointing directions reuse
    /// these clips with the skeleton flipped.
    /// </summary>
    public const string ANIM_NAME_FORWARD = "ce";
    public const string ANIM_NAME_45UP = "45up";
    public const string ANIM_NAME_45DOWN = "45down";
    public const string ANIM_NAME_UP = "up";
    public const string ANIM_NAME_DOWN = "down";


    public enum State { None, Still, DelayBeforeMove, Moving, DelayBeforeCollectTicket, CollectTicket, Ready, DelayBeforeClick, Click, Stoping, InStation, Collect, Died }
    /// <summary>
    /// Per-carriage stagger: carriage n waits (n - 1) * 0.1 s, so the head (subType 1) starts at
    /// once and the third waits 0.2 s.
    /// </summary>
    public const float CARRIAGE_ANIM_DELAY = 0.1f;


    public const float MAX_SPEED = 2.6f;
    [SerializeField] private GameObject _effect;
    private Vector2 _curDirection;
    private Vector3 _targetDirection;

    /// <summary>
    /// The joint's first child becomes jointScaler, which LateUpdate rotates and stretches to reach
    /// the next carriage's jointHead.
    /// </summary>
    public Spine.Unity.BoneFollower joint;
    public Spine.Unity.BoneFollower jointHead;
    public Transform jointScaler;
    /// <summary>
    /// Set through SetNextCarriage; while null the joint is hidden and LateUpdate does nothing.
    /// </summary>
    [HideInInspector] public ElementTrainCarriage nextTrainCarriage;


    public const float FLY_TIME_MIN = 0.7f;
    public const float FLY_TIME_MAX = 1.5f;

    /// <summary>
    /// Applied by hand at a fraction of its duration from the distance travelled, not played by
    /// time.
    /// </summary>
    private Spine.Animation _curAnimation;

    /// <summary>
    /// Suffixes for the current node: cur from its curDirection (a diagonal at a turn), pre from
    /// its inDirection, next from its outDirection.
    /// </summary>
    private string curAnimNameDirection, preAnimNameDirection, nextAnimNameDirection;


    private float _curSpeed;
    private float _delayTime;


    /// <summary>
    /// Holds the flip of the last direction mapped; only the curDirection mapping writes it to the
    /// skeleton.
    /// </summary>
    private bool _flip;
    private State _state;
    private float _stateTime;
    private Vector3 _posBeforeMove;




    /// <summary>
    /// Nodes this carriage will pass; cleared and refilled by ResetMoveController and on entering
    /// InStation.
    /// </summary>
    public List<MoveController.Node> movePath = new List<MoveController.Node>();
    private MoveController _moveController;



    /// <summary>
    /// These read the controller's current node, so they need a controller that was built and given
    /// at least one node (Still does this through ResetMoveController).
    /// </summary>
    private Vector2 inDirection { get { return _moveController.curNode.Value.inDirection; } }
    private Vector2 outDirection { get { return _moveController.curNode.Value.outDirection; } }

    /// <summary>
    /// Carriage subTypes run from 1 at the head to the carriage count at the tail, so this is true
    /// only for the last carriage.
    /// </summary>
    private bool isTail { get { return element.subType == LevelController.Current.currGridView.toyTrain.model.trainCarriages.Count; } }
    private bool isHead { get { return element.subType == 1; } }

    public void SetNextCarriage(ElementTrainCarriage next)
    {
        nextTrainCarriage = next;
        joint.gameObject.SetActive(next != null);
    }

    /// <summary>
    /// A subType 0 element hides its joint and effect and never enters Still, so it gets no move
    /// controller; all others take jointScaler and build one through Still.
    /// </summary>
    protected override void InitView()
    {
        base.InitView();
        if (element.subType == 0)
        {
            joint.gameObject.SetActive(false);
            _effect.gameObject.SetActive(false);
            return;
        }
        jointScaler = joint.transform.GetChild(0);

        SetState(State.Still);
    }

    /// <summary>
    /// Uses the controller's current node; Still calls it right after ResetMoveController.
    /// </summary>
    void UpdateAniDirectionAndFlip()
    {
        curAnimNameDirection = GetAnimNameBaseOnDirection(_moveController.curNode.Value.curDirection, true);
        preAnimNameDirection = GetAnimNameBaseOnDirection(_moveController.curNode.Value.inDirection, false);
        nextAnimNameDirection = GetAnimNameBaseOnDirection(_moveController.curNode.Value.outDirection, false);
    }

    void UpdateAniDirectionAndFlip(MoveController.Node node)
    {
        curAnimNameDirection = GetAnimNameBaseOnDirection(node.curDirection, true);
        preAnimNameDirection = GetAnimNameBaseOnDirection(node.inDirection, false);
        nextAnimNameDirection = GetAnimNameBaseOnDirection(node.outDirection, false);
    }

    /// <summary>
    /// Maps one of eight grid directions to a suffix. For example, a turn with in (1,0) and out
    /// (0,1) has curDirection (1,1), giving "45up" unflipped. Any other vector, such as zero or
    /// (2,0), returns the empty string and leaves _flip unchanged.
    /// </summary>
    string GetAnimNameBaseOnDirection(Vector2 direction, bool updateLocalScale)
    {
        string animName = string.Empty;
        if (direction == new Vector2(1, 0))
        {
            animName = ANIM_NAME_FORWARD;
            _flip = false;
        }
        else if (direction == new Vector2(-1, 0))
        {
            animName = ANIM_NAME_FORWARD;
            _flip = true;
        }
        else if (direction == new Vector2(0, 1))
        {
            animName = ANIM_NAME_UP;
            _flip = false;
        }
        else if (direction == new Vector2(0, -1))
        {
            animName = ANIM_NAME_DOWN;
            _flip = false;
        }
        else if (direction == new Vector2(1, 1))
        {
            animName = ANIM_NAME_45UP;
            _flip = false;
        }
        else if (direction == new Vector2(-1, 1))
        {
            animName = ANIM_NAME_45UP;
            _flip = true;
        }
        else if (direction == new Vector2(1, -1))
        {
            animName = ANIM_NAME_45DOWN;
            _flip = false;
        }
        else if (direction == new Vector2(-1, -1))
        {
            animName = ANIM_NAME_45DOWN;
            _flip = true;
        }

        // Only the current-direction call sets the skeleton flip; pre and next calls change just
        // the field.
        if (updateLocalScale)
            anim.skeleton.FlipX = _flip;

        return animName;
    }

    /// <summary>
    /// Left empty, so the per-frame call from UpdateMoving changes nothing; carriage depth comes
    /// from UpdateCarriageSortingZ and UpdateJointSortingZ.
    /// </summary>
    override public void AdjustZOrder(Grid grid)
    {

    }

    /// <summary>
    /// Timed states wait either _delayTime (the DelayBefore states) or a fixed number of seconds,
    /// then move on through SetState, which resets _stateTime.
    /// </summary>
    void Update()
    {

        _stateTime += Time.deltaTime;
        switch (_state)
        {
            case State.Moving:
                _moveController.UpdatePos(Time.deltaTime);
                // At path end a winning train rebuilds a path into the station; otherwise the
                // carriage plays its stop or hinder clip.
                if (_moveController.IsOver())
                {
                    if (LevelController.Current.currGridView.toyTrain.model.win)
                    {
                        SetState(State.InStation);
                    }
                    else
                    {
                        SetState(State.Stoping);
                    }

                }
                break;
            // Same controller, now on the path built on entering InStation; when it ends the
            // carriage is collected.
            case State.InStation:
                _moveController.UpdatePos(Time.deltaTime);
                if (_moveController.IsOver())
                {
                    SetState(State.Collect);
                }
                break;

            case State.DelayBeforeMove:
                if (_stateTime >= _delayTime)
                {
                    SetState(State.Moving);
                }
                break;
            case State.DelayBeforeCollectTicket:
                if (_stateTime >= _delayTime)
                {
                    SetState(State.CollectTicket);
                }
                break;
            case State.CollectTicket:
                if (_stateTime >= 0.667f)
                {
                    SetState(State.Ready);
                }
                break;
            case State.DelayBeforeClick:
                if (_stateTime >= _delayTime)
                {
                    SetState(State.Click);
                }
                break;
            case State.Click:
                if (_stateTime >= 0.667f)
                {
                    SetState(State.Still);
                }
                break;
            case State.Stoping:
                if (_stateTime >= 0.533f)
                {
                    SetState(State.Still);
                }
                break;
            case State.Collect:
                if (_stateTime >= 0.28f)
                {
                    SetState(State.Died);
                }
                break;
        }

    }

    /// <summary>
    /// Runs after the frame's Updates, so both carriages have moved. The angle from the left axis
    /// is negated when the target lies above. Length divided by 0.5 gives the stretch: heads 0.75
    /// apart give scale 1.5.
    /// </summary>
    private void LateUpdate()
    {
        if (nextTrainCarriage == null) return;
        Vector3 dirPosition = nextTrainCarriage.jointHead.transform.position - joint.transform.position;

        joint.transform.localRotation = Quaternion.AngleAxis(Vector2.Angle(Vector2.left, new Vector2(dirPosition.x, dirPosition.y)) * (dirPosition.y > 0 ? -1 : 1), Vector3.forward);

        float _jointScaleX = dirPosition.magnitude / 0.5f;
        jointScaler.localScale = new Vector3(_jointScaleX, 1, 1);

    }

    /// <summary>
    /// A positive joint bone ScaleX counts as the joint lying over the carriage;
    /// UpdateJointSortingZ picks its depth from this.
    /// </summary>
    public bool JointIsOnCarriageTop()
    {
        return joint.bone.ScaleX > 0;
    }

    public bool PreJointIsOnCarriageTop()
    {
        return jointHead != null && jointHead.bone.ScaleX > 0;
    }

    public bool TestState(State s)
    {
        return _state == s;
    }

    /// <summary>
    /// _state is set before the switch, so MoveController.Init called from InStation already sees
    /// InStation, and timers in Update start from zero on each entry.
    /// </summary>
    public void SetState(State s)
    {

        _state = s;
        _stateTime = 0;
        switch (_state)
        {

            case State.Still:
                // A one-node controller at the current cell leaves the controller Over and gives
                // the idle clip that node's directions.
                ResetMoveController();

                UpdateAniDirectionAndFlip();
                ShowAnim(ANIM_NAME_STILL + curAnimNameDirection, true, 0, true);
                break;
            case State.Moving:
                // The controller must already hold the path (InitMoveController). Only the head
                // starts the train sound, and only for a non-empty path with sound enabled.
                _moveController.state = MoveController.State.Moving;
                SetAnimationMoving();
                if (isHead && movePath.Count > 0)
                    if (QuabeRex.Singleton<GameManager>.Instance.User != null &&
                        QuabeRex.Singleton<GameManager>.Instance.User.SoundEnabled)
                        LevelController.Current.currGridView.toyTrain.audioSource.Play();
                break;
            case State.CollectTicket:
                if (element.subType == 1)
                {
                    ShowAnim(ANIM_NAME_COLLECT + curAnimNameDirection, false, 0, true);
                }
                break;
            case State.Ready:
                ShowAnim(ANIM_NAME_SHAKE + curAnimNameDirection, true, 0, true);
                break;
            case State.Click:
                ShowAnim(ANIM_NAME_CLICK + curAnimNameDirection, true, 0, true);
                break;

            case State.Stoping:
                if (isTail) LevelController.Current.currGridView.toyTrain.audioSource.Stop();
                // The path length is read before ResetMoveController clears it: more than one node
                // plays the stop clip, a single node plays the hinder clip.
                bool carriageCanBeHindered = movePath.Count > 1;
                ResetMoveController();
                ShowAnim((carriageCanBeHindered ? ANIM_NAME_STOP : ANIM_NAME_HINDER) + curAnimNameDirection, true, 0, true);
                break;
            case State.InStation:
                // Walks NextTrack from the current cell until it returns null; each node's index
                // is its beginLength, so node i starts at track length i.
                if (LevelController.Current.currGridView.toyTrain.station != null) LevelController.Current.currGridView.toyTrain.station.TrainRollBegin();
                movePath.Clear();
                int index = 0;

                CellModel cellModel = LevelController.Current.currGridView.model.GetCellAt(element.position);
                while (cellModel != null)
                {
                    movePath.Add(new MoveController.Node(cellModel, index));
                    index++;
                    cellModel = LevelController.Current.currGridView.toyTrain.model.NextTrack(cellModel);
                }

                _moveController.Init(movePath);
                _moveController.state = MoveController.State.Moving;
                break;
            // Collect hides the joint, plays the broken clip and eliminates the cell. The head
            // also marks the train collected and counts toward a remaining target. Without a win
            // an effect plays and the cell waits 1 s; with a win the carriage goes to Died at
            // once, so Update's 0.28 s wait applies only when not won.
            case State.Collect:
                if (isTail) LevelController.Current.currGridView.toyTrain.audioSource.Stop();
                joint.gameObject.SetActive(false);
                CellModel cellModel1 = LevelController.Current.currGridView.model.GetCellAt(element.position);

                ShowAnim(ANIM_NAME_ELIMINATE + curAnimNameDirection, false, 0, true);
                Engine.Instance.EliminateCell(cellModel1);
                if (element.subType == 1)
                {
                    LevelController.Current.currGridView.model.trainModel.collected = true;
                    if (LevelController.Current.level.CheckThenGetRemainNumOfTarget(ItemType.Element, 41) > 0)
                    {
                        int addedNumber = LevelController.Current.level.TryAddElimItemToTargets(ItemType.Element, 41);

                        ShowCollectAnim(addedNumber);
                    }
                }
                if (!LevelController.Current.currGridView.toyTrain.model.win)
                {
                    EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Mirror/Mirror_2", new Vector2(element.col, element.row));
                    Engine.Instance.SetCellRecvDelayTime(cellModel1, 1.0f);
                }
                else
                {
                    SetState(State.Died);
                }

                break;
            case State.Died:
                DestroySelf();
                break;
        }
    }

    /// <summary>
    /// Builds a fresh controller each time. With one node, Init sets it Over at that cell's
    /// position.
    /// </summary>
    private void ResetMoveController()
    {
        movePath.Clear();
        movePath.Add(new MoveController.Node(LevelController.Current.currGridView.model.GetCellAt(element.position), 0));
        _moveController = new MoveController(this);
        _moveController.Init(movePath);
    }

    /// <summary>
    /// Clip for the current node, joined toward the next direction on a turn: cur "ce", next "up"
    /// gives "go_ce_up".
    /// </summary>
    public void SetAnimationMoving()
    {

        if (curAnimNameDirection == nextAnimNameDirection)
            SetAnimation(ANIM_NAME_ROLLING + curAnimNameDirection);
        else
            SetAnimation(ANIM_NAME_ROLLING + curAnimNameDirection + ANIM_NAME_CONNECT + nextAnimNameDirection);
    }

    /// <summary>
    /// Used at a cell's halfway point after the directions move to the next node, so pre is the
    /// direction entering that node.
    /// </summary>
    public void SetAnimationMoving1()
    {

        if (preAnimNameDirection == curAnimNameDirection)
            SetAnimation(ANIM_NAME_ROLLING + curAnimNameDirection);
        else
            SetAnimation(ANIM_NAME_ROLLING + preAnimNameDirection + ANIM_NAME_CONNECT + curAnimNameDirection);
    }

    /// <summary>
    /// Finds the clip by name, clears the component's animation name, resets to setup pose and
    /// shows frame 0; the clip is then posed by UpdateCurAnimationPercentage.
    /// </summary>
    void SetAnimation(string name, float time = 0)
    {
        _curAnimation = _anim.Skeleton.Data.FindAnimation(name);
        _anim.AnimationName = null;
        _anim.Skeleton.SetToSetupPose();
        UpdateCurAnimationPercentage(0);
    }

    /// <summary>
    /// Poses the clip at a fraction of its length: 0.25 of a 0.8 s clip shows the 0.2 s frame.
    /// </summary>
    void UpdateCurAnimationPercentage(float percentage)
    {
        _curAnimation.Apply(_anim.Skeleton, 0, percentage * _curAnimation.Duration, false, null, 1f, true, false);
    }

    /// <summary>
    /// Left empty; the idle clip is set on entering State.Still.
    /// </summary>
    public override void ShowStillAnim()
    {
    }

    /// <summary>
    /// Adds 0.2 s to the stagger, so carriage 3 waits 0.4 s. Only the head plays the collect clip;
    /// others wait out CollectTicket's 0.667 s and then shake in Ready.
    /// </summary>
    public void OnCollectTicket()
    {
        _delayTime = (element.subType - 1) * CARRIAGE_ANIM_DELAY + 0.2f;
        SetState(State.DelayBeforeCollectTicket);
    }

    /// <summary>
    /// movePath must be filled before this call; Init then turns it into timings for the move.
    /// </summary>
    public void InitMoveController()
    {
        this._moveController.Init(movePath);
        _delayTime = (element.subType - 1) * CARRIAGE_ANIM_DELAY;
        SetState(State.DelayBeforeMove);
    }

    /// <summary>
    /// Stoping still counts as moving until its 0.533 s pass and it reaches Still.
    /// </summary>
    public bool IsMoveOver()
    {
        return _state == State.Still || _state == State.Died;
    }

    /// <summary>
    /// Only the head, and only while Still, passes the click to the toy train.
    /// </summary>
    public override void ShowClickAnim()
    {
        if (element.subType == 1 && _state == State.Still)
        {
            LevelController.Current.currGridView.toyTrain.OnClick();
        }
    }

    public void OnClick()
    {
        _delayTime = (element.subType - 1) * CARRIAGE_ANIM_DELAY;
        SetState(State.DelayBeforeClick);
    }

    /// <summary>
    /// Destroyed, collected or dead carriages keep their z. Index 0 gives z -0.05, index 1 gives
    /// -0.0498.
    /// </summary>
    public void UpdateCarriageSortingZ(int index)
    {
        if (this == null || TestState(State.Collect) || TestState(State.Died)) return;
        float zValue = Z_TOP + MIN_Z_OFFSET * index * 2;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, zValue);
    }

    /// <summary>
    /// When both joint ends lie over carriages the joint goes one step below the smaller carriage
    /// z; when both lie under, one step above the larger; mixed ends take the midpoint. With
    /// carriages at -0.0498 and -0.0496: both over gives -0.0499, mixed gives -0.0497. The result
    /// is stored as an offset from this carriage's z.
    /// </summary>
    public void UpdateJointSortingZ(int index)
    {
        if (this == null || TestState(State.Collect) || TestState(State.Died)) return;
        if (nextTrainCarriage == null || nextTrainCarriage.TestState(State.Collect) || nextTrainCarriage.TestState(State.Died)) return;

        float zValue = 0;
        if (JointIsOnCarriageTop())
        {
            if (nextTrainCarriage.PreJointIsOnCarriageTop())
            {
                zValue = Mathf.Min(transform.localPosition.z, nextTrainCarriage.transform.localPosition.z) - MIN_Z_OFFSET;
            }
            else
            {
                zValue = (transform.localPosition.z + nextTrainCarriage.transform.localPosition.z) * 0.5f;
            }
        }
        else
        {
            if (!nextTrainCarriage.PreJointIsOnCarriageTop())
            {
                zValue = Mathf.Max(transform.localPosition.z, nextTrainCarriage.transform.localPosition.z) + MIN_Z_OFFSET;
            }
            else
            {
                zValue = (transform.localPosition.z + nextTrainCarriage.transform.localPosition.z) * 0.5f;
            }
        }
        jointScaler.localPosition = new Vector3(jointScaler.localPosition.x, jointScaler.localPosition.y, zValue - transform.localPosition.z);
    }

    /// <summary>
    /// Collected, dead or destroyed carriages sort after live ones. Otherwise world y decides;
    /// within 1e-6, outDirection.y - inDirection.y breaks the tie, so a carriage turning from flat
    /// to up (in (1,0), out (0,1)) counts as 1 higher.
    /// </summary>
    public virtual int CompareTo(ElementTrainCarriage comparePart)
    {
        if (this == null || TestState(State.Collect) || TestState(State.Died)) return 1;
        if (comparePart == null || comparePart.TestState(State.Collect) || comparePart.TestState(State.Died)) return -1;
        var compare = this.transform.position.y;
        var comparePartZ = comparePart.transform.position.y;
        if (Math.Abs(compare - comparePartZ) < 0.000001f)
        {
            compare -= inDirection.y;
            compare += outDirection.y;
            comparePartZ -= comparePart.inDirection.y;
            comparePartZ += comparePart.outDirection.y;
        }

        if (compare < comparePartZ)
        {
            return -1;
        }
        else if (compare > comparePartZ)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Tracks distance along the node chain, where each node covers one unit starting at its
    /// beginLength; RefreshCurNode moves curNode forward as distance grows.
    /// </summary>
    public class MoveController
    {

        /// <summary>
        /// Directions come from the preceding and following track cells. With no predecessor
        /// inDirection stays zero; with no successor outDirection copies inDirection. At a turn
        /// curDirection is their sum: in (1,0) and out (0,-1) give (1,-1), the "45down" clip.
        /// </summary>
        public class Node
        {
            public bool halfPassed;
            public CellModel cell;
            public Element nextElementOnTrack;
            public Vector3 pos;
            public Vector3 inDirection = Vector3.zero;
            public Vector3 outDirection = Vector3.zero;
            public Vector3 curDirection = Vector3.zero;
            public float beginLength;
            public Node(CellModel cell, float beginLength)
            {
                this.cell = cell;
                if (LevelController.Current.currGridView.toyTrain != null)
                {
                    CellModel nextCell = LevelController.Current.currGridView.toyTrain.model.NextTrack(this.cell);
                    if (nextCell != null)
                        nextElementOnTrack = LevelController.Current.currGridView.GetElement(nextCell.element);
                }
                CellModel preCell = LevelController.Current.currGridView.model.trainModel.PreTrack(cell);
                CellModel nextCellModel = LevelController.Current.currGridView.model.trainModel.NextTrack(cell);
                if (preCell != null) inDirection = new Vector3(cell.pos.col - preCell.pos.col, cell.pos.row - preCell.pos.row, 0);
                if (nextCellModel != null) outDirection = new Vector3(nextCellModel.pos.col - cell.pos.col, nextCellModel.pos.row - cell.pos.row, 0);
                else outDirection = inDirection;

                if (inDirection == outDirection) curDirection = inDirection;
                else curDirection = inDirection + outDirection;

                this.beginLength = beginLength;
                // Column and row serve as x and y directly, since UpdateMoving writes positions to
                // localPosition.
                pos = new Vector3(cell.col, cell.row, 0);
            }

        }
        public enum State { Moving, Over }
        public State state;
        /// <summary>
        /// With acceleration 6 and max speed 2, justEaseMaxLength = 4 / 6 ≈ 0.667: the shortest
        /// path that speeds up to max speed and slows back to zero without cruising.
        /// </summary>
        private static float acceleration = 6;
        private static float _maxSpeed = 2;
        public static float maxSpeed
        {
            get { return _maxSpeed; }
            // justEaseMaxLength depends on max speed, so the setter recomputes it.
            set
            {
                _maxSpeed = value;
                justEaseMaxLength = maxSpeed * maxSpeed / acceleration;
            }
        }
        private static float justEaseMaxLength;
        private float length;
        private LinkedList<Node> nodes = new LinkedList<Node>();
        private float curLength;
        private bool justEase;
        private float easeTime;
        private float passTime;
        private float totalTime;

        private ElementTrainCarriage carriage;

        public MoveController(ElementTrainCarriage carriage)
        {
            this.carriage = carriage;
            justEaseMaxLength = maxSpeed * maxSpeed / acceleration;
        }

        public Vector3 _curPos;
        public LinkedListNode<Node> curNode;
        /// <summary>
        /// Resets timing. Zero nodes: Over with curNode unset. One node: Over at that node.
        /// Otherwise length = nodes - 1 (plus 0.24 for a subType 4 station while InStation). Short
        /// path L = 0.5: easeTime = 2 * sqrt(0.5 / 6) ≈ 0.577 s. Long path L = 3: easeTime = 0.667
        /// * 2 / 2 ≈ 0.667 s and totalTime = 0.667 + (3 - 0.667) / 2 ≈ 1.833 s.
        /// </summary>
        public void Init(List<Node> poss)
        {
            length = 0;
            nodes = new LinkedList<Node>();
            curLength = 0;
            justEase = false;
            easeTime = 0;
            passTime = 0;
            totalTime = 0;
            _curPos = Vector3.zero;
            if (poss.Count == 0)
            {
                state = State.Over;
            }
            else if (poss.Count == 1)
            {
                nodes.AddLast(poss[0]);
                curNode = nodes.First;
                _curPos = curNode.Value.pos;
                state = State.Over;

            }
            else
            {
                for (int i = 0; i < poss.Count; i++)
                {
                    nodes.AddLast(poss[i]);
                }
                length = nodes.Count - 1;
                if (carriage._state == ElementTrainCarriage.State.InStation)
                {
                    if (LevelController.Current.currGridView.toyTrain.station.element.subType == 4)
                        length += 0.12f * 2;
                }
                curNode = nodes.First;
                carriage.UpdateAniDirectionAndFlip(curNode.Value);
                _curPos = curNode.Value.pos;

                justEase = (length <= justEaseMaxLength);
                if (justEase)
                {
                    easeTime = Mathf.Sqrt(length / acceleration) * 2;
                    totalTime = easeTime;
                }
                else
                {
                    easeTime = justEaseMaxLength * 2 / maxSpeed;
                    totalTime = easeTime + (length - justEaseMaxLength) / maxSpeed;
                }
            }
        }
        public bool IsOver()
        {
            return state == State.Over;
        }
        void UpdateMoving(float deltaTime)
        {
            // Clamping the step to 0.05 s keeps a long frame from jumping far along the path.
            if (deltaTime > 0.05f) deltaTime = 0.05f;
            passTime += deltaTime;

            // On a win, speed just grows by acceleration each frame, capped at max speed except
            // InStation. lastSpeedWin is not reset by Init, so the station approach starts at the
            // speed already reached.
            if (LevelController.Current.currGridView.toyTrain.model.win)
            {
                if (carriage.isHead) LevelController.Current.currGridView.toyTrain.SetMovingSoundVolume(passTime / 0.4f);
                if (carriage._state == ElementTrainCarriage.State.InStation)
                {
                    lastSpeedWin += acceleration * deltaTime;
                    curLength += lastSpeedWin * deltaTime;
                }
                else
                {
                    lastSpeedWin += acceleration * deltaTime;
                    if (lastSpeedWin > maxSpeed) lastSpeedWin = maxSpeed;
                    curLength += lastSpeedWin * deltaTime;
                }
            }
            else if (justEase)
            {
                // Symmetric ease: the first half covers ½·a·t², the second mirrors it from the
                // end. The head raises the sound volume and the tail lowers it.
                if (passTime * 2 < totalTime)
                {
                    curLength = 0.5f * acceleration * passTime * passTime;
                    if (carriage.isHead) LevelController.Current.currGridView.toyTrain.SetMovingSoundVolume(passTime * 2 / totalTime);

                }
                else
                {
                    curLength = length - 0.5f * acceleration * (totalTime - passTime) * (totalTime - passTime);
                    if (carriage.isTail) LevelController.Current.currGridView.toyTrain.SetMovingSoundVolume(((totalTime - passTime) * 2) / totalTime);

                }
            }
            else
            {
                // Cruise after the speed-up half: at t = 1.0 on the L = 3 path, 0.333 + (1.0 -
                // 0.333) * 2 ≈ 1.667.
                if (passTime < easeTime * 0.5f)
                {
                    curLength = 0.5f * acceleration * passTime * passTime;
                    if (carriage.isHead) LevelController.Current.currGridView.toyTrain.SetMovingSoundVolume(passTime * 2 / easeTime);
                }
                else if (passTime >= totalTime - easeTime * 0.5f)
                {
                    curLength = length - (totalTime - passTime) * (totalTime - passTime) * acceleration * 0.5f;
                    if (carriage.isTail) LevelController.Current.currGridView.toyTrain.SetMovingSoundVolume(1 - ((passTime - (totalTime - easeTime * 0.5f)) * 2) / easeTime);
                }
                else
                {
                    curLength = justEaseMaxLength * 0.5f + (passTime - easeTime * 0.5f) * maxSpeed;
                }
            }

            // The node is refreshed before the position is taken, so the offset (curLength -
            // beginLength) stays within the current node.
            if (curLength > length) curLength = length;
            RefreshCurNode(curLength);

            // The move ends on time or distance, whichever comes first, snapping to the last
            // node's position.
            if (passTime >= totalTime || curLength >= length)
            {
                _curPos = nodes.Last.Value.pos;
                state = State.Over;
            }
            else
            {
                _curPos = curNode.Value.pos + curNode.Value.outDirection * (curLength - curNode.Value.beginLength);
            }
            carriage.transform.localPosition = this._curPos;

            #region check 
            carriage.AdjustZOrder(LevelController.Current.currGridView);

            // Entering the station, the carriage shrinks by 0.35 per unit into its cell and tells
            // the station once at the halfway point. That sets halfPassed, so the animation switch
            // below is skipped for this node.
            if (carriage._state == ElementTrainCarriage.State.InStation)
            {
                if (curNode.Value.nextElementOnTrack != null && curNode.Value.nextElementOnTrack.element.type == ElementType.TrainStation)
                {
                    Vector3 so = carriage.childNOdeInitLocalScale;
                    float scale = 1 - (curLength - curNode.Value.beginLength) * 0.35f;
                    carriage.childNode.transform.localScale = new Vector3(scale * so.x, scale * so.y, so.z);

                    if (curLength - curNode.Value.beginLength >= 0.5f && !curNode.Value.halfPassed)
                        if (LevelController.Current.currGridView.toyTrain != null)
                        {
                            curNode.Value.halfPassed = true;
                            LevelController.Current.currGridView.toyTrain.station.OneCarriageIn();
                        }
                }
            }
            else if (curLength - curNode.Value.beginLength <= 0.5f)
            {
                // In a cell's first half the head shrinks the next element on the track: 0.25 into
                // the cell gives scale 1 - 0.5 = 0.5.
                if (carriage.element.subType == 1 && curNode.Value.nextElementOnTrack != null)
                {
                    float degree = 1 - (curLength - curNode.Value.beginLength) * 2;
                    Vector3 so = curNode.Value.nextElementOnTrack.childNOdeInitLocalScale;
                    curNode.Value.nextElementOnTrack.childNode.transform.localScale = new Vector3(degree * so.x, degree * so.y, so.z);
                }
            }
            else if (curLength - curNode.Value.beginLength > 0.5f)
            {
                // Past half a cell the tail grows the cell's element back: 0.75 in gives (0.25 *
                // 2) + 0.1 = 0.6, clamped to at most 1.
                if (curNode.Value.cell.element != null)
                    if (carriage.element.subType == LevelController.Current.currGridView.model.trainModel.trainCarriages.Count)
                    {
                        Element element = LevelController.Current.currGridView.GetElement(curNode.Value.cell.element);
                        if (element != null)
                        {

                            element.ResetPosition();

                            float degree = (curLength - curNode.Value.beginLength - 0.5f) * 2;
                            degree = Mathf.Clamp01(degree + CARRIAGE_ANIM_DELAY);
                            Vector3 so = element.childNOdeInitLocalScale;
                            element.childNode.transform.localScale = new Vector3(degree * so.x, degree * so.y, so.z);
                        }
                    }
            }

            #endregion check 

            #region anim update 

            // At a cell's midpoint the clip changes once per node to the turn into the next node's
            // direction.
            if (curLength - curNode.Value.beginLength >= 0.5f && !curNode.Value.halfPassed && curNode.Next != null)
            {

                curNode.Value.halfPassed = true;
                carriage.UpdateAniDirectionAndFlip(curNode.Next.Value);
                carriage.SetAnimationMoving1();
            }

            // Each half cell plays the clip through once: 0.7 into a cell gives 0.2 / 0.5 = 0.4.
            carriage.UpdateCurAnimationPercentage((curLength - curNode.Value.beginLength) % 0.5f / 0.5f);

            #endregion anim update 

        }

        float lastSpeedWin = 0;
        /// <summary>
        /// Moves only while Moving, but always returns the last position.
        /// </summary>
        public Vector3 UpdatePos(float deltaTime)
        {
            switch (state)
            {
                case State.Moving:
                    UpdateMoving(deltaTime);

                    break;
            }
            return _curPos;
        }

        /// <summary>
        /// Recursion lets one long step pass several nodes, updating the clip at each; it stops at
        /// the last node.
        /// </summary>
        private void RefreshCurNode(float curLength)
        {
            if (curNode.Next != null && curLength >= curNode.Next.Value.beginLength)
            {
                curNode = curNode.Next;
                carriage.UpdateAniDirectionAndFlip(curNode.Value);
                carriage.SetAnimationMoving();
                RefreshCurNode(curLength);
            }
        }
    }
}
