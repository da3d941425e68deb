/*
 * Shows a lamp element that opens when a hit brings its HP down to 1 and is later removed through
 * a delayed elimination of its cell. OnHPChange and DelayToDie feed changes into SetState, which
 * plays the entry animation, sound or effect. Update advances a shared timer to finish Opening
 * after one second and to enter Died once the requested delay passes.
 */
using Spine.Unity;
using UnityEngine;
public class ElementLamp : Element
{
	public const float DIE_SPREAD_DLEAY = 0.05f;

    private enum State
    {
		None,
        Closed,
        Opening,
        Opened,
        WaitingToDie,
        Died
    }

    private float _delayToDieTime;
    private float _stateTime;
    private State _state;

    public override void ShowStillAnim()
    {
    }
    protected override void InitView()
    {
        base.InitView();

        // A lamp already dead when its view is built shows the opened skin's flying animation
        // instead of entering Closed.
        if (_model.isDead)
        {
            SetAnimSkin("lamp_2", "flying", false);
        }
        else
        {
            SetState(State.Closed);
        }

    }
    public override void OnHPChange()
    {
        if (_model.isDead)
        {
            base.OnHPChange();
        }
        else if (_model.hp < _model.lastHp && _model.hp == 1 && _state == State.Closed)
        {
            // Opens only on a drop to exactly 1 HP while closed, so a later change does not
            // restart the opening.
            SetState(State.Opening);
        }
    }
    void Update()
    {
        _stateTime += Time.deltaTime;
        switch (_state)
        {
            case State.Opening:
                if (_stateTime >= 1f)
                {
                    
                    SetState(State.Opened);
                }
                break;
            case State.WaitingToDie:
                if (_stateTime > _delayToDieTime)
                {
                    SetState(State.Died);
                }
                break;
            default:
                break;
        }
    }
    public void DelayToDie(float delay)
    {
        // E.g. DelayToDie(0.1f) dies on the first frame whose summed deltaTime exceeds 0.1s;
        // whatever state came before is abandoned.
        _delayToDieTime = delay;
        SetState(State.WaitingToDie);
    }
    private void SetState(State s)
    {
        _state = s;
        _stateTime = 0f;
        switch (_state)
        {
            case State.Closed:
                SetAnimSkin("lamp_1", "still", true);
                break;
            case State.Opening:
                SoundManager.Instance.PlayLampSound(SoundManager.LampSoundType.TurnOn);

                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Lamp/Lamp_eliminate", _model.row, _model.col, 0f, 1.5f);
                ShowAnim("strike", false);
                break;
            case State.Opened:
                SetAnimSkin("lamp_2", "still", true);
                break;

            case State.Died:
                element.isInvincible = false;
                Engine.Instance.EliminateCell(LevelController.Current.currGridView.model.GetActiveCellAt(row, col), ElimSource.Undefined);
                break;

            default:
                break;

        }
    }


    void PlayParticle()
    {
    }

}
