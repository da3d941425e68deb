/*
 * Base view for one activity's level-reward panel, driven by a state machine that runs Waiting,
 * In, Still, Out and then Over. Init stores two callbacks, resets the transform and enters
 * Waiting, which hides the object. SetState runs the matching virtual hook only when the state
 * really changes. Entering Still fires the first callback and entering Over fires the second.
 * Nothing in this class moves a panel past In, so the step to Still has to come from elsewhere.
 */
using System;
using UnityEngine;

public class ActivityLvRewardUI : MonoBehaviour {
    public enum State {
        None,
        Waiting,    // 等待显示
        In,         // 入场
        Still,      // 停留
        Out,        // 出场
        Over        // 动画结束
    }

    protected Action _inOver;
    protected Action _outOver;
    protected State _state;

    /// <summary>
    /// The manager takes the largest value across all queued panels, so 0 here adds no delay.
    /// </summary>
    public virtual float HideDelayTime {
        get {
            return 0;
        }
    }

    public virtual void Init(Action inOver, Action outOver) {
        this._inOver = inOver;
        this._outOver = outOver;

        // The first Init leaves the default None state, so the panel is hidden here; a second Init
        // while still Waiting changes nothing.
        this.SetState(State.Waiting);

        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        // Zero offsets put the rect's edges exactly on its anchors, so it fills whatever area the
        // anchors span in the new parent.
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
    }

    public State statue {
        get {
            return this._state;
        }
    }

    public void SetState(State s) {
        if (this._state == s) {
            return;
        }
        
        this._state = s;

        switch (this._state) {
            case State.Waiting:
                this.SetStatueWaiting();
                break;
            case State.In:
                this.SetStatueIn();
                break;
            case State.Still:
                this.SetStatueStill();
                break;
            case State.Out:
                this.SetStatueOut();
                break;
            case State.Over:
                this.SetStatueOver();
                break;
        }
    }

    protected virtual void SetStatueWaiting() {
        gameObject.SetActive(false);
    }

    protected virtual void SetStatueIn() {
        gameObject.SetActive(true);
    }

    protected virtual void SetStatueStill() {
        if (this._inOver != null) {
            this._inOver();
        }
    }

    protected virtual void SetStatueOut() {
    }

    protected virtual void SetStatueOver() {
        if (this._outOver != null) {
            this._outOver();
        }
    }
}
