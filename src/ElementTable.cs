/*
 * Animates a table element made of a flower skeleton, its own skeleton and an array of plates.
 * Plates with an index below the current hp are shown and the rest are removed. Table-level states
 * drive matching animations on all three, and Update advances each plate's own timed state machine
 * before checking the table's state timer. When hp drops, newly lost plates are queued from the
 * highest index down with staggered waits, then drop and are returned to the pool. On death all
 * remaining plates drop at once and the element destroys itself a second later, while clicks play
 * on even-indexed plates first and odd-indexed plates 0.2 s later.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using QuabeRex.Actions;

/// <summary>
/// 钢琴
/// </summary>
public class ElementTable : Element {


    /// <summary>
    /// 延迟 collect
    /// </summary>
    public const float CONFIG_COLLECT_AFTER_SHOW_DELAY = 0.52f;

    /// <summary>
    /// 板子抖动时间
    /// </summary>
    public const float CONFIG_SHAKING_DELAY_TOTAL = 0.4f;

    /// <summary>
    /// Upper bound on the stagger between consecutive lost plates. SetState(State.Shake) divides
    /// CONFIG_SHAKING_DELAY_TOTAL by the lost-plate count and caps the result here.
    /// </summary>
    public const float CONFIG_MAX_SHAKING_DELAY_TIME_SINGLE = 0.08f;

    /// <summary>
    /// Time spent in Click before the odd-indexed plates play their click in Click2.
    /// </summary>
    public const float CONFIG_PLATE_CLICK_GAP = 0.2f;

    /// <summary>
    /// 关卡节点 优先级 z 最高
    /// </summary>
    public const float Z_ORDER_ELEMENT_Z_TOP = -0.9f;

    /// <summary>
    /// 后面花朵优先级 z 最低
    /// </summary>
    public const float Z_ORDER_BACK_FLOWER = -0.001f;

    ////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 模型
    /// </summary>
    public Spine.Unity.SkeletonAnimation  flowerSpine;

    ////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 板子
    /// </summary>
    [System.Serializable]
    public class Plate {
        /// <summary>
        /// A plate wraps one skeleton and runs its own state machine. Still and ShakingAlive loop,
        /// and ShakingAlive falls back to Still after 0.9 s. WaitingToDrop turns into Droping after
        /// waitTimeToDie, and Droping ends in InVisible after 0.88 s, which hands the skeleton back
        /// to the pool.
        /// </summary>
        public Spine.Unity.SkeletonAnimation  anim;

        /// <summary>
        /// 状态
        /// </summary>
        private PlateState _state;

        private float _stateTime;

        /// <summary>
        /// Position in the table's plates array; it selects which drop animation plays.
        /// </summary>
        public int index;

        private const float SHAKE_TIME = 0.9f;

        private const float DROPING_TIME = 0.88f;

        [HideInInspector]
        public float waitTimeToDie = 1.1f;

        public PlateState state
        {
            get { return _state; }
        }

        public void SetState(PlateState s)
        {
            _stateTime = 0;
            _state = s;
            switch (_state)
            {
                case PlateState.Still:
                    {
                        // Plates that are not dropping sit at Z_ORDER_BACK_FLOWER; only Droping
                        // moves them to the grid view's z between item top and effect.
                        anim.transform.localPosition = new Vector3(0, 0, Z_ORDER_BACK_FLOWER);
                        ShowAnim("still", true, 0, true);
                    }
                    break;

                case PlateState.ShakingAlive:
                    {
                        anim.transform.localPosition = new Vector3(0, 0, Z_ORDER_BACK_FLOWER);
                        ShowAnim("Shake", true, 0, true);
                    }
                    break;

                case PlateState.WaitingToDrop:
                    {
                        anim.transform.localPosition = new Vector3(0, 0, Z_ORDER_BACK_FLOWER);
                        ShowAnim("Shake", true, 0, true);
                    }
                    break;

                case PlateState.Droping:
                    {
                        anim.transform.localPosition = new Vector3(0, 0, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
                        // Indices 2 and 3 share one drop animation, 6 and 7 share another, and 0,
                        // 1, 4 and 5 use a third.
                        if (index == 2 || index == 3)
                        {
                            ShowAnim("eliminate23", false, 0, true);
                        }
                        else if (index == 6 || index == 7)
                        {
                            ShowAnim("eliminate67", false, 0, true);
                        }
                        else
                        {
                            ShowAnim("eliminate1458", false, 0, true);
                        }
                    }
                    break;

                case PlateState.InVisible: {
                        // Terminal state: the skeleton object is pool-destroyed at once, and
                        // Update does nothing further for it.
                        AssetUtility.PoolDestroy(anim.gameObject, 0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called by the table's Update every frame. SetState resets _stateTime, so each timeout
        /// counts from the moment the state was entered.
        /// </summary>
        public void Update()
        {
            _stateTime += Time.deltaTime;
            switch (_state)
            {
                case PlateState.Still:
                    break;

                case PlateState.ShakingAlive:
                    {
                        if (_stateTime > SHAKE_TIME)
                        {
                            SetState(PlateState.Still);
                        }
                    }                    
                    break;

                case PlateState.WaitingToDrop:
                    {
                        if (_stateTime > waitTimeToDie)
                        {
                            SetState(PlateState.Droping);
                        }
                    }
                    break;

                case PlateState.Droping:
                    {
                        if (_stateTime > DROPING_TIME)
                        {
                            SetState(PlateState.InVisible);
                        }
                    }
                    break;

                case PlateState.InVisible:

                    break;
            }
        }

        /// <summary>
        /// Optionally resets to the setup pose, then sets the animation and advances the skeleton
        /// by startTime so the new animation applies in this frame. A startTime of 0 shows its
        /// first frame.
        /// </summary>
        public void ShowAnim(string animName, bool loop = false, float startTime = 0, bool setUpPose = true)
        {
            anim.loop = loop;
            if (setUpPose)
            {
                anim.Skeleton.SetToSetupPose();
            }
            anim.AnimationName = animName;
            anim.Update(startTime);
        }
    }


    /// <summary>
    /// Seconds spent in the table's current State. SetState resets it and Update reads it for timed
    /// transitions.
    /// </summary>
    private float _stateTime;

    private State _state;

    /// <summary>
    /// 板块
    /// </summary>
    public Plate[] plates = new Plate[PLATE_COUNT];

    /// <summary>
    /// 板子数量
    /// </summary>
    const int PLATE_COUNT = 8;

    public enum State
    {
        None,
        Still,
        Shake,
        Click,
        Click2,
        Affect,
        Died,
    }

    public enum PlateState
    {
        Still,
        ShakingAlive,
        WaitingToDrop,
        Droping,
        InVisible,
    }

    /// <summary>
    /// If the affected animation is already playing, it restarts by passing through Still. From
    /// Click, Click2, Shake or Died the call is ignored.
    /// </summary>
    public override void PlayAffectedAni()
    {
        if (_state == State.Affect)
        {//下一个element影响时，会立马切换回稳定状态，再开始 影响播放
            SetState(State.Still);
            SetState(State.Affect);
        }
        else if (_state == State.Still)
        {
            SetState(State.Affect);
        }
    }

    /// <summary>
    /// During a click, passing through Still restarts the even-then-odd plate sequence; from any
    /// other state the table enters Click directly.
    /// </summary>
    public override void ShowClickAnim()
    {
        if (_state == State.Click || _state == State.Click2)
        {
            SetState(State.Still);
        }
        SetState(State.Click);
    }

    protected override void InitView()
    {
        base.InitView();
        _needToPlayStillAfterClick = true;
        bool visible = false;
        SetState(State.Still);
        // With no hp left, the flower is hidden.
        if (element.hp <= 0)
        {
            flowerSpine.gameObject.SetActive(false);
        }
        // Plates below hp are shown and the rest are pool-destroyed, so hp 5 keeps plates 0 to 4
        // and removes 5 to 7.
        for (int i = plates.Length - 1; i >= 0; i--) {
            visible = (i < element.hp);
            if (visible)
            {
                plates[i].SetState(PlateState.Still);
            }
            else
            {
                plates[i].SetState(PlateState.InVisible);
            }
        }
    }
    public override void ShowJump(bool toLeft, float jumpHeightScale)
    {
        if (_isJumping) { return; }
        _isJumping = true;
        // Runs two equal phases of 0.2/1.4 s: rise 0.02 while scaling by 1.02, then move back down
        // while scaling to 0.61, after which _isJumping clears. The affected animation plays
        // alongside.
        this.RunActions(
            new MTSpawn(
                new MTMoveBy(0.2f / 1.4f, Vector3.up * 0.02f),
                new MTScaleBy(0.2f / 1.4f, 1.02f)
                ),
            new MTSpawn(
                new MTMoveBy(0.2f / 1.4f, Vector3.down * 0.02f),
                new MTScaleTo(0.2f / 1.4f, 0.61f)
                ),
                new MTCallFunc(() =>
                {
                    _isJumping = false;
                })
                );
        PlayAffectedAni();
    }

    public override void OnHPChange()
    {
        // Ignores negative hp, unchanged hp and a table that is already dying, so each real change
        // triggers one Shake or one Died.
        if (_model.hp < 0 || _model.hp == _model.lastHp || _state == State.Died) { return; }
        if (element.isDead)
        {
            SetState(State.Died);
            EffectController.Current.PlayElimElementEffect(this);
            SoundManager.Instance.PlayTableSound(SoundManager.TableSoundType.Collected, 0.12f);
        }
        else {
            SetState(State.Shake);
            SoundManager.Instance.PlayTableSound(SoundManager.TableSoundType.Match);
        }
    }

    /// <summary>
    /// Entering a state resets its timer and starts the matching animations immediately. Update
    /// later moves Affect, Click, Click2, Shake and Died on by time.
    /// </summary>
    public void SetState(State state)
    {
        _state = state;
        _stateTime = 0;
        switch (state)
        {
            case State.None:
                break;

            case State.Still:
                ShowAnim("still", false, 0, true);
                //back thing
                flowerSpine.AnimationName = "still";
                flowerSpine.Update(0);
                
                for (int i = plates.Length - 1; i >= 0; i--)
                {
                    // Only plates still covered by hp are reset; removed plates keep their own
                    // drop sequence.
                    if (i < element.hp) {
                        plates[i].ShowAnim("still", false, 0, true);
                    }
                }
                break;

            case State.Shake:

                ShowAnim("strike_1_7", false, 0, true);
                //back thing 

                flowerSpine.AnimationName = "strike_1_7";

                //计算抖动的板子数量
                bool visible = false;
                // Counts plates at or above hp that have not begun waiting or dropping, which are
                // the plates lost in this hit.
                int shakeCount = 0;
                for (int i = plates.Length - 1; i >= 0; i--) {
                    visible = (i < element.hp);
                    if (visible == false) {
                        if (plates[i].state == PlateState.ShakingAlive || plates[i].state == PlateState.Still) {
                            shakeCount++;
                        }
                    }
                }

                //计算每个板子延迟时间
                float shakingDelayTime = CONFIG_SHAKING_DELAY_TOTAL / shakeCount;
                // The stagger is the total divided by that count, then capped. Losing 2 plates
                // gives 0.2, capped to 0.08; a count of 5 gives exactly 0.08, and 8 would give
                // 0.05. A count of 0 makes the float division infinite, which the cap turns into
                // 0.08.
                if (shakingDelayTime > CONFIG_MAX_SHAKING_DELAY_TIME_SINGLE) {
                    shakingDelayTime = CONFIG_MAX_SHAKING_DELAY_TIME_SINGLE;
                }

                float dieWaitTime = 0;
                bool isFirstDie = true;
                // Walks from the highest index down. Plates still within hp shake, while lost
                // plates queue their drops so the highest lost plate goes first and each lower one
                // follows one stagger later. If the first lost plate is already waiting, its wait
                // is kept and later plates chain from it.
                for (int i = plates.Length - 1; i >= 0; i--) {
                    Plate plate = plates[i];
                    visible = (i < element.hp);
                    if (plate.state != PlateState.Droping && plate.state != PlateState.InVisible) {
                        if (visible) {
                            plate.SetState(PlateState.ShakingAlive);
                        } else {
                            if (isFirstDie) {
                                if (plate.state != PlateState.WaitingToDrop) {
                                    dieWaitTime = shakingDelayTime;
                                    plate.waitTimeToDie = dieWaitTime;
                                    plate.SetState(PlateState.WaitingToDrop);
                                }
                                else {
                                    dieWaitTime = plate.waitTimeToDie;
                                }
                                isFirstDie = false;
                            }
                            else {
                                // For hp 8 to 6 with nothing waiting, plate 7 gets a 0.08 s wait
                                // and plate 6 gets 0.16 s. A plate that is already waiting has its
                                // wait changed without restarting its timer.
                                dieWaitTime += shakingDelayTime;
                                plate.waitTimeToDie = dieWaitTime;

                                if (plate.state != PlateState.WaitingToDrop) {
                                    plate.SetState(PlateState.WaitingToDrop);
                                }
                            }
                        }
                    }
                }
                break;

            case State.Click:
                ShowAnim("click", false, 0, true);
                //back thing
                flowerSpine.AnimationName = "click";
                flowerSpine.Update(0);
                for (int i = plates.Length - 1; i >= 0; i--)
                {
                    // Click plays only even indices, and Click2 covers the odd ones after
                    // CONFIG_PLATE_CLICK_GAP.
                    if (i % 2 == 0)
                    {
                        if (i < element.hp) {
                            plates[i].ShowAnim("click", false, 0, true);
                        }
                    }
                }
                break;

            // Leaves the table and flower animations started by Click running.
            case State.Click2:

                //back thing

                for (int i = plates.Length - 1; i >= 0; i--)
                {
                    if (i % 2 != 0)
                    {
                        if (i < element.hp) {
                            plates[i].ShowAnim("click", false, 0, true);
                        }
                    }
                }
                break;

            case State.Affect:
                // Unlike the other states, the table skeleton is not reset to the setup pose when
                // this animation starts.
                ShowAnim("affected", false, 0, false);
                flowerSpine.AnimationName = "affected";
                flowerSpine.Update(0);
                for (int i = plates.Length - 1; i >= 0; i--)
                {
                    if (i < element.hp) {
                        plates[i].ShowAnim("click", false, 0, true);
                    }
                }
                break;

            case State.Died:
                ShowAnim("strike_8", false, 0, true);
                flowerSpine.AnimationName = "strike_8";

                // There is no stagger on death: every plate not already dropping or gone starts
                // Droping together.
                foreach (Plate plate in plates)
                {
                    if (plate.state != PlateState.Droping && plate.state != PlateState.InVisible)
                    {
                        plate.SetState(PlateState.Droping);
                    }
                }

                break;
        }
    }

    public override void UpdateView()
    {
        base.UpdateView();
    }

    protected override void UpdateAnimSkin(string animName, bool loop = false, float startTime = 0) {
        base.UpdateAnimSkin (animName, loop, startTime);
    }

    void Update ()
    {
        //更新所有板子逻辑
        foreach (Plate plate in plates) {
            // Plates are advanced every frame whatever the table's state, including after death
            // until the object is destroyed.
            plate.Update ();
        }

        //状态时间
        _stateTime += Time.deltaTime;

        //当前状态
        switch (_state) {

            // Affect ends after 0.733 s and Click hands over to Click2 after the gap. Click2 and
            // Shake settle to Still after 0.6 s and 1.1 s.
            case State.Affect:
                if (_stateTime > 0.733f) {
                    SetState (State.Still);
                }
                break;

            case State.Click:
                if (_stateTime > CONFIG_PLATE_CLICK_GAP) {
                    SetState (State.Click2);
                }
                break;

            case State.Click2:
                if (_stateTime > 0.6f) {
                    SetState (State.Still);
                }
                break;

            case State.Shake:
                if (_stateTime > 1.1f) {
                    SetState (State.Still);
                }
                break;

            case State.Died:
                if (_stateTime > 1f) {
                    // Switching to None after DestroySelf keeps this branch from running again on
                    // later frames.
                    DestroySelf ();
                    SetState(State.None);
                }
                break;

            case State.Still:
                break;
        }
    }
}
