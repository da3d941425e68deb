/*
 * Drives a statue element's animation from its hit points through a small state machine. It rests
 * in a pose named after the current hp and plays a strike animation when hp drops, returning to
 * rest when that animation completes. When the element dies it plays the final strike and the
 * clear sound instead.
 */
using UnityEngine;
using Spine;

/// <summary>
/// 收集雕像
/// </summary>
public class ElementStatue : Element {

    private float _stateTime;
    private State _state;

    protected override void InitView() {
        base.InitView();
        SetState(State.Still);
    }

    /// <summary>
    /// Any completion during Breaking returns to Still, which rereads hp for the rest pose; Died is
    /// left as it is.
    /// </summary>
    public override void OnAnimCompleteDelegate(TrackEntry trackEntry)
    {
        if (_state == State.Breaking)
        {
            SetState(State.Still);
        }
    }

    public override void OnHPChange()
    {
        base.OnHPChange();

        // Only a drop in hp changes state. The Breaking animation is named from the last and
        // current hp, so 3 to 2 gives "strike_3_2" and, on completion, "still_2".
        if (_model.hp < _model.lastHp) {
            if (model.isDead) {
                SetState (State.Died);
            } else {
                SetState (State.Breaking);
            }
        }
    }

    enum State {
        None,
        Still,
        Breaking,
        Died,
    }

    void SetState(State s) {
        _state = s;
        _stateTime = 0;
        switch (_state) {
            case State.Still:
                ShowAnim ("still_" + _model.hp, false, 0, true);
                break;
            case State.Breaking:
                SoundManager.Instance.PlaySoundStatue(SoundManager.StatueSoundType.Decrease);
                ShowAnim(string.Format("strike_{0}_{1}", _model.lastHp, _model.hp), false, 0, true);
                break;
            case State.Died:
                SoundManager.Instance.PlaySoundStatue(SoundManager.StatueSoundType.Clear);
                ShowAnim ("strike_1_0", false, 0, true);
                break;
        }
    }
}
