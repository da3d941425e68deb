/*
 * Drives a collected train ticket from its flight toward the train head through fading,
 * elimination and self-destruction. Update advances a per-state timer and SetState resets it, then
 * runs each state's entry work. Flying starts the curve flight and a trailing particle effect,
 * then hands over to FlyingFadeOut for the last FADE_OUT_TIME of the flight. FlyingFadeOut
 * notifies the toy train once and ends in Eliminate. Eliminate counts the ticket and lasts 1.5
 * seconds before Died destroys the object.
 */
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElementTrainTicket : Element
{
    public const string ANIM_NAME_STILL = "";
    public const string ANIM_NAME_FLY = "";
    public const string ANIM_NAME_ARRIVED = "";

    public const float FADE_OUT_TIME = 0.35f;

    public const float FLY_TIME_MIN = 1.0f;
    public const float FLY_TIME_MAX = 1.8f;

    /// <summary>
    /// Guards the toy train notification so it fires only once per fade-out; SetState clears it on
    /// entering FlyingFadeOut.
    /// </summary>
    bool _trainAnimPlayed = false;

    public ElementTrainCarriage trainHead;
    
    public enum State
    {
        Still,
        Flying,
        FlyingFadeOut,
        Died,
        Eliminate,
    }
    State _state;

    float _stateTime;

    float _flyTime;

    GameObject _effFlyingObj;

    public ElementTrainTicket()
    {
    }

    /// <summary>
    /// Every animation is played with the "default" skin.
    /// </summary>
    protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0f)
    {
        SetAnimSkin("default", animName, loop, startTime);
    }

    protected override void InitView()
    {
        base.InitView();
    }

    public override void OnHPChange()
    {
    }

    void Update()
    {
        _stateTime += Time.deltaTime;
        switch(_state)
        {
            case State.Still:
                break;
            case State.Flying:
                // The fade begins FADE_OUT_TIME before the flight ends, e.g. a 1.27s flight starts
                // fading at 0.92s.
                if (_stateTime > _flyTime - FADE_OUT_TIME)
                {
                    SetState(State.FlyingFadeOut);
                }
                break;
            case State.FlyingFadeOut:
                // t runs from 0 to 1 over 0.35s, so alpha falls from 1 to 0.1 and scale from 1 to
                // 0.3; no further shrinking happens after Eliminate.
                float t = Mathf.Clamp01(_stateTime / FADE_OUT_TIME);
                this.gameObject.SetAlpha(1f - t * 0.9f);
                transform.localScale = new Vector3(1f - t * 0.7f, 1f - t * 0.7f, 1f - t * 0.7f);

                if (! _trainAnimPlayed && _stateTime > 0)
                {
                    _trainAnimPlayed = true;
                    LevelController.Current.currGridView.toyTrain.OnTicketCollect();
                }
                // Clamp01 makes t exactly 1 once the timer passes FADE_OUT_TIME, so this equality
                // is reached.
                if (t == 1f)
                {
                    SetState(State.Eliminate);
                }
                break;
            case State.Eliminate:
                // Eliminate holds for 1.5s so the elimination animation and effect can play before
                // the object is removed.
                if (_stateTime > 1.5f)
                {
                    SetState(State.Died);
                }
                break;
            case State.Died:
                break;
        }
    }

    /// <summary>
    /// Resets the state timer before the entry work, so each state measures time from its own
    /// start.
    /// </summary>
    public void SetState(State s)
    {
        _stateTime = 0f;
        _state = s;

        switch (_state)
        {
            case State.Died:
                // A flying effect still parented here is detached with its world position kept
                // before the ticket destroys itself.
                if (_effFlyingObj != null && _effFlyingObj.transform.parent == this.transform)
                {
                    _effFlyingObj.transform.SetParent(null, true);
                }
                _effFlyingObj = null;

                DestroySelf();
                break;
            case State.FlyingFadeOut:
                _trainAnimPlayed = false;
                break;
            case State.Flying:
                Fly();
                break;
            case State.Eliminate:
                // The train model's ticket count goes up once per ticket, because Eliminate is
                // entered once from the fade-out.
                ++LevelController.Current.currGridView.model.trainModel.ticketCount;
                var headCell = LevelController.Current.currGridView.model.trainModel.GetTrainHeadCell();
                LevelController.Current.currGridView.ShakeCurtain(headCell);
                this.ShowElimAnim();
                this.gameObject.SetSortingLayer("Default");
                this.gameObject.SetSortingOrder(0);
                EffectController.Current.PlayElimElementEffect(this);
                break;
        }
    }

    void Fly()
    {
        ShowAnim("flying", true, 0f, true);

        var selfTr = this.gameObject;
        // Places the ticket at its grid cell, with z between item tops and effects.
        var selfPos = new Vector3(element.col, element.row, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
        transform.localPosition = selfPos;

        // The target is the train head's cell minus the ticket's own position, half a cell higher.
        var targetPos = new Vector3(trainHead.col - selfPos.x
                                    , trainHead.row - selfPos.y + 0.5f
                                    , LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
        // Flight time scales with squared grid distance: cells 4 rows and 5 columns apart give 41,
        // InverseLerp gives 40/119 ≈ 0.34, so about 1.27s; 120 or more gives the 1.8s maximum.
        var a = Mathf.InverseLerp(1f, 120f, new Vector2(trainHead.row - element.row, trainHead.col - element.col).sqrMagnitude);
        _flyTime = Mathf.Lerp(FLY_TIME_MIN, FLY_TIME_MAX, a);
        var curveInfo = new AnimCurveInfo(selfTr
                                          , targetPos.x
                                          , targetPos.y
                                          , 1f, 1f
                                          , _flyTime);
        AnimCurveManager.Current.CurveFlyTo(curveInfo, "KeyCurve");

        this.gameObject.SetSortingLayer("AboveGrid");
        this.gameObject.SetSortingOrder(-40);

        _effFlyingObj = EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Door/key_flying"
                                                                , 0
                                                                , 0
                                                                , 0f
                                                                , _flyTime
                                                                , 1f);
        // The effect is parented to the ticket and its local transform reset, so it travels with
        // it.
        _effFlyingObj.transform.SetParent(transform);
        _effFlyingObj.transform.localScale = Vector3.one;
        _effFlyingObj.transform.localPosition = Vector3.zero;
        _effFlyingObj.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Reports done only during Eliminate; the Died state returns false.
    /// </summary>
    public bool IsDone()
    {
        return _state == State.Eliminate;
    }
}
