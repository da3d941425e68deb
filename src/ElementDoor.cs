/*
 * A door element is guarded by a row of locks, where lock i is visible while i < hp and the top
 * one is index hp-1. Each HP loss eliminates the top lock while the rest shake in a staggered
 * wave; the loss that kills the door opens it instead. The door and each Lock run their own timed
 * state machines. SetState starts an animation and resets the timer, and Update moves on after
 * fixed durations. Once open, the door either plays its elimination and destroys itself, or, if
 * ShowCollectAnim stored an index, shows itself and flies to that collect target. CorrectFlyTime
 * keeps a descending list of pending fly times spaced apart, which Update counts down.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class ElementDoor : Element
{
    public enum State
    {
        Still,
        Click,
        OpenLock,
        OpenDoor,
        ShowForCollect,
        FlyingToTarget,
        Eliminate
    }

    [System.Serializable]
    public class Lock
    {
        public enum State
        {
            DelayBeforeShaking,
            Shaking,
            Still,
            DelayBeforeEliminate,
            Eliminate,
            DelayBeforeClick,
            Click,
            Died,
            InVisible
        }

        public SkeletonAnimation anim;
        /// <summary>
        /// Written by the door just before the lock enters DelayBeforeShaking; clickDelayTime below
        /// is used the same way for DelayBeforeClick.
        /// </summary>
        [HideInInspector]
        public float shakeDelayTime;
        [HideInInspector]
        public float clickDelayTime;
        State _state;
        float _stateTime;

        /// <summary>
        /// Runs the timed transitions: shaking lasts 0.633 s and clicking 0.667 s, each returning
        /// to Still. Elimination lasts 33/30 = 1.1 s and then hides the lock.
        /// </summary>
        public void Update(float deltaTime)
        {
            _stateTime += deltaTime;

            switch (_state)
            {
                case State.DelayBeforeShaking:
                    if (_stateTime >= shakeDelayTime)
                    {
                        SetState(State.Shaking);
                    }
                    break;

                case State.Shaking:
                    if (_stateTime >= 0.633f)
                    {
                        SetState(State.Still);
                    }
                    break;
                
                case State.DelayBeforeClick:
                    if (_stateTime >= clickDelayTime)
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

                case State.Eliminate:
                    if (_stateTime >= 33f / 30)
                    {
                        SetState(State.InVisible);
                    }
                    break;
            }
        }

        public bool IsEliminate()
        {
            // Both eliminate states count, so callers treat a lock as already going even before
            // its eliminate animation starts.
            return _state == State.Eliminate || _state == State.DelayBeforeEliminate;
        }

        public void SetState(State s)
        {
            _state = s;
            _stateTime = 0;

            switch (_state)
            {
                case State.Still:
                    ShowAnim("still", true);
                    break;

                case State.DelayBeforeShaking:
                    break;

                case State.Shaking:
                    ShowAnim("shake", true);
                    break;
                
                case State.DelayBeforeClick:
                    break;
                
                case State.Click:
                    // Click loops from time 0 and keeps the current pose rather than resetting to
                    // the setup pose.
                    ShowAnim("click", true, 0f, false);
                    break;

                case State.Eliminate:
                    SoundManager.Instance.PlaySoundDoorAndKey(SoundManager.DoorAndKeySoundType.ClearLock);
                    // Adds the grid view's between-item-top-and-effect depth to the lock's current
                    // z, keeping x and y.
                    anim.transform.localPosition = new Vector3(anim.transform.localPosition.x, anim.transform.localPosition.y, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect() + anim.transform.localPosition.z);
                    ShowAnim("eliminate", false);
                    break;

                case State.InVisible:
                    // Deactivates the animation's parent object, not the animation itself.
                    anim.transform.parent.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Sets looping, optionally resets to the setup pose, switches the animation, then advances
        /// the skeleton by startTime seconds.
        /// </summary>
        public void ShowAnim(string animName, bool loop = false, float startTime = 0f, bool setUpPose = true)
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
    /// CLICK_GAP_TIME staggers each lock's click by its index. SHAKE_GAP_TIME staggers the shake
    /// from the top lock downward. ELIMINATE_GAP_TIME is the minimum spacing CorrectFlyTime keeps
    /// between fly times.
    /// </summary>
    public const float CLICK_GAP_TIME = 0.04f;
    public const float SHAKE_GAP_TIME = 0.04f;
    public const float ELIMINATE_GAP_TIME = 0.2f; 

    public Lock[] doorLock;

    /// <summary>
    /// Pending fly times, largest first. Update subtracts frame time from each and drops those
    /// reaching zero.
    /// </summary>
    LinkedList<float> _curFlyTimes = new LinkedList<float>();
    State _state;
    float _stateTime;
    /// <summary>
    /// -1 means no collect was requested, so the opened door is eliminated instead of flying.
    /// </summary>
    int _collectIndex = -1;

    /// <summary>
    /// Takes fTime by ref and moves it so it does not collide with queued times. It walks from the
    /// largest entry. At the first entry v with fTime ≥ v, fTime grows by (fTime−v) plus one gap:
    /// with v = 1.0, fTime 1.0 becomes 1.2 and 1.1 becomes 1.4. If that now reaches the previous,
    /// larger entry, the whole search repeats; otherwise the time is inserted before v, which keeps
    /// the list descending.
    /// </summary>
    public void CorrectFlyTime(ref float fTime)
    {
        if (_curFlyTimes.Count == 0)
        {
            _curFlyTimes.AddFirst(fTime);
            return;
        }

        var node = _curFlyTimes.First;
        while (node != null)
        {
            if (fTime >= node.Value)
            {
                fTime += ((fTime - node.Value) / ELIMINATE_GAP_TIME + 1) * ELIMINATE_GAP_TIME;

                if (node.Previous != null && fTime >= node.Previous.Value)
                {
                    CorrectFlyTime(ref fTime);
                }
                else
                {
                    _curFlyTimes.AddBefore(node, fTime);
                }

                return;
            }

            node = node.Next;
        }

        node = _curFlyTimes.Last;
        // A time below every entry is kept if it is at least a gap before the last entry, else it
        // is moved to one gap before it, then pushed another gap earlier if it lands exactly on
        // the last entry.
        fTime = Mathf.Min(fTime, node.Value - ELIMINATE_GAP_TIME);
        if (fTime == _curFlyTimes.Last.Value)
        {
            fTime -= ELIMINATE_GAP_TIME;
        }

        // For example, with 0.5 as the last entry, 0.4 becomes 0.3, while 0.2 is kept as it is.
        _curFlyTimes.AddLast(fTime);
    }

    /// <summary>
    /// The door starts Still, and only locks below the current hp are shown.
    /// </summary>
    protected override void InitView()
    {
        base.InitView();

        SetState(State.Still);

        for(int i = doorLock.Length - 1; i >= 0; --i)
        {
            bool visiable = i < element.hp;
            if(visiable)
            {
                doorLock[i].SetState(ElementDoor.Lock.State.Still);
            }
            else
            {
                doorLock[i].SetState(ElementDoor.Lock.State.InVisible);
            }
        }
    }
    
    /// <summary>
    /// Only a drop in HP reacts. A dead door opens fully; otherwise one lock breaks. A rise or an
    /// unchanged HP is ignored.
    /// </summary>
    public override void OnHPChange()
    {
        if (_model.hp < _model.lastHp)
        {
            if(model.isDead)
            {
                SetState(State.OpenDoor);
            }
            else
            {
                SetState(State.OpenLock);
            }
        }
    }

    public override void ShowClickAnim()
    {
        // Passing through Still first restarts the click from the still pose when a click is
        // already running.
        if(_state == State.Click)
        {
            SetState(State.Still);
        }

        SetState(State.Click);
    }

    /// <summary>
    /// A negative index is refused with false. Otherwise it holds the cells in model.range for 2 s
    /// and stores the index, which OpenDoor's timeout reads to choose the collect flight.
    /// </summary>
    public override bool ShowCollectAnim(int index)
    {
        if (index < 0)
        {
            return false;
        }

        Engine.Instance.SetCellRecvDelayTime(model.range, 2f);

        _collectIndex = index;

        return true;
    }

    void Update()
    {
        {
            var node = _curFlyTimes.First;
            while (node != null)
            {
                node.Value -= Time.deltaTime;
                // Next is read before Remove so the walk can continue past a removed node.
                var nNode = node.Next;

                if (node.Value <= 0)
                {
                    _curFlyTimes.Remove(node);
                }

                node = nNode;
            }
        }

        foreach (Lock l in doorLock)
        {
            l.Update(Time.deltaTime);
        }

        _stateTime += Time.deltaTime;

        // Door timeouts: Click 1.0 s, OpenLock 1.167 s, OpenDoor 1.233 s, ShowForCollect 0.6 s,
        // Eliminate 0.333 s before DestroySelf. FlyingToTarget and Still have no timeout here.
        switch(_state)
        {
            case State.Click:
                if(_stateTime > 1.0f)
                {
                    SetState(State.Still);
                }
                break;

            case State.OpenLock:
                if (_stateTime > 1.167f)
                {
                    SetState(State.Still);
                }
                break;

            case State.OpenDoor:
                if(_stateTime > 1.233f)
                {
                    if(_collectIndex == -1)
                    {
                        SetState(State.Eliminate);
                    }
                    else
                    {
                        SetState(State.ShowForCollect);
                    }
                }
                break;

            case State.ShowForCollect:
                if(_stateTime > 0.6f)
                {
                    SetState(State.FlyingToTarget);
                }
                break;

            case State.Eliminate:
                if(_stateTime > 0.333f)
                {
                    DestroySelf();
                }
                break;
        }
    }

    public void SetState(State s)
    {
        _state = s;
        _stateTime = 0;

        switch (_state)
        {
            case State.Click:
                ShowAnim("click");
                // Each visible lock clicks after 0.04 × its index; three locks start at 0, 0.04
                // and 0.08 s.
                for (int i = 0; i < doorLock.Length; ++i)
                {
                    bool visiable = i < element.hp;
                    if(visiable)
                    {
                        doorLock[i].clickDelayTime = CLICK_GAP_TIME * i;
                        doorLock[i].SetState(ElementDoor.Lock.State.DelayBeforeClick);
                    }
                }
                break;

            case State.Still:
                ShowAnim("still", true);
                break;

            case State.OpenLock:
                // lastHp must be at least 1. With lastHp 3, lock 2 is eliminated while lock 1
                // shakes after 0.04 s and lock 0 after 0.08 s.
                doorLock[model.lastHp - 1].SetState(ElementDoor.Lock.State.Eliminate);
                ShowAnim("break2_5", false, 0f, false);
                {
                    int delayCount = 1;
                    for (int i = model.lastHp - 2; i >= 0; --i)
                    {
                        doorLock[i].shakeDelayTime = delayCount * SHAKE_GAP_TIME;
                        doorLock[i].SetState(ElementDoor.Lock.State.DelayBeforeShaking);
                        delayCount++;
                    }
                }
                break;

            case State.OpenDoor:
                SoundManager.Instance.PlaySoundDoorAndKey(SoundManager.DoorAndKeySoundType.OpenDoor, 0.5f);

                // The door is lifted to the depth between item tops and effects so its break
                // animation draws over neighbouring items.
                LevelController.Current.currGridView.SetBetweenItemTopAndEffect(this.transform);
                this.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Door/door_break_1", model.row, model.col);

                // Lock 0 is the last lock left at death. Every lock now eliminating is then pulled
                // to z −0.01.
                doorLock[0].SetState(ElementDoor.Lock.State.Eliminate);

                for (int i = 0; i < doorLock.Length; ++i)
                {
                    if(doorLock[i] != null && doorLock[i].IsEliminate())
                    {
                        doorLock[i].anim.transform.localPosition = new Vector3(doorLock[i].anim.transform.localPosition.x, doorLock[i].anim.transform.localPosition.y, -0.01f);
                    }
                }

                ShowAnim("break_1", false, 0f, false);

                // After recycling, the door is also dropped from the grid view's map.
                OnRecycled();
                
                LevelController.Current.currGridView.RemoveFromMap(this);

                break;

            case State.ShowForCollect:
                ShowAnim("eliminate");
                anim.AnimationState.SetAnimation(0, "show", false);
                break;

            case State.FlyingToTarget:
                // Flattened to z 0 and moved to the "AboveGrid" sorting layer, then flown by
                // animation curve toward the stored collect index.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

                var render = anim.GetComponentInChildren<Renderer>();
                if(render != null)
                {
                    render.sortingLayerName = "AboveGrid";
                }
                
                EffectController.Current.ItemFlyToTargetByAnimCurve(this.gameObject, _collectIndex, false, 0, 5, null, true, false);
                ShowCollectFlyEffect(this.gameObject, _collectIndex, 5);
                break;

            case State.Eliminate:
                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Door/door_eliminate", model.row, model.col);
                ShowAnim("eliminate", false, 0f, false);
                break;
        }
    }

    public override void OnAnimCompleteDelegate(Spine.TrackEntry trackEntry)
    {
        base.OnAnimCompleteDelegate(trackEntry);
    }
}
