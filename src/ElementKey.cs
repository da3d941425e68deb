/*
 * Drives a key element through a timed state machine. Entering Flying plays a sound and starts a
 * curve flight toward its door. Update then moves the key through a fade-out and a door-opening
 * pause to death, or from Eliminate to death after a delay. Every change goes through SetState,
 * which zeroes the shared state timer that Update advances each frame and runs that state's entry
 * actions. The door cell is eliminated once while opening, and IsDone lets callers poll for the
 * Died state.
 */
using UnityEngine;
using QuabeRex.Utils;

public class ElementKey : Element
{
	public enum State
	{
		Still,
		Flying,
		FlyingFadeOut,
		OpeningTheDoor,
		Died,
		Eliminate
	}

    public const string ANIM_NAME_STILL = "";
    public const string ANIM_NAME_FLY = "";
    public const string ANIM_NAME_ARRIVED = "";
    public const float FADE_OUT_TIME = 0.15f;
    public const float FLY_TIME_MIN = 1.0f;
    public const float FLY_TIME_MAX = 1.8f;

	/// <summary>
	/// Guards the single EliminateCell call during OpeningTheDoor; it is cleared on view init and
	/// again on entering that state.
	/// </summary>
	private bool _hasEliminatedDoor = false;
    public ElementDoor door;

    private State _state = State.Still;
    /// <summary>
    /// Seconds since the last SetState; each state's thresholds in Update are measured against it.
    /// </summary>
    private float _stateTime;
    /// <summary>
    /// Total flight duration set by Fly; the fade-out starts FADE_OUT_TIME before it ends, e.g. at
    /// about 1.01s for a 1.16s flight.
    /// </summary>
    private float _flyTime;

    private GameObject _effFlyingObj;

    protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0f)
    {
        // The skin is picked by the color's integer enum value, e.g. a color whose value is 3
        // gives "key_3".
        var skinName = "key_" + (int)element.color;
        SetAnimSkin(skinName, animName, loop, startTime);
    }

    protected override void InitView()
    {
        base.InitView();
		_hasEliminatedDoor = false;
    }
    public override void OnHPChange()
    {
    }
    void Update()
    {
        _stateTime += Time.deltaTime;
        switch (_state)
        {
            case State.Flying:
                if (_stateTime > _flyTime - FADE_OUT_TIME)
                {
                    SetState(State.FlyingFadeOut);

                }
                break;
            case State.FlyingFadeOut:
                // Clamp01 makes f reach exactly 1 once 0.15s have passed, so the equality test
                // below can fire; alpha falls from 1 to 0 over that span.
                var f = Mathf.Clamp01(_stateTime / FADE_OUT_TIME);
                gameObject.SetAlpha(1 - f);
                if (f == 1)
                {
                    SetState(State.OpeningTheDoor);
                }
                break;
            case State.OpeningTheDoor:
				// The door cell is eliminated once, 0.1s into the state; the flag stops a repeat
				// on the later frames before the 1s exit.
				if (_hasEliminatedDoor == false && _stateTime > 0.1)
                {
					_hasEliminatedDoor = true;
					Engine.Instance.EliminateCell(LevelController.Current.currGridView.model.GetCellAt(door.row, door.col), ElimSource.None);
                }
                if (_stateTime > 1f)
                {
                    SetState(State.Died);
                }
                break;
            case State.Eliminate:
                if ( _stateTime > 1.5f)
                {
                    SetState(State.Died);
                }
                break;
            default:
                break;
        }

    }

    public void SetState(State s)
    {
        // The timer is reset before the switch, so every state, even one entered again, counts
        // from zero.
        _stateTime = 0f;
        _state = s;
        switch (_state)
        {
            case State.Died:
                // The effect is detached, keeping its world position, only while it is still a
                // child, because destroying the key's GameObject destroys its children with it.
                if (_effFlyingObj != null && _effFlyingObj.transform.parent == transform)
                {
                    _effFlyingObj.transform.SetParent(null,true);
                }
                _effFlyingObj = null;
                DestroySelf();
                break;
            case State.Flying:
				SoundManager.Instance.PlaySoundDoorAndKey
				(
					SoundManager.DoorAndKeySoundType.ClearKey
				);
                Fly();
                break;

            case State.OpeningTheDoor:
				_hasEliminatedDoor = false;
                ShowAnim("arrived", false);
                break;
            case State.Eliminate:
				SoundManager.Instance.PlaySoundDoorAndKey
				(
					SoundManager.DoorAndKeySoundType.ClearKey
				);
                ShowElimAnim();
                // Leaving the AboveGrid layer set by Fly returns the key to normal grid drawing
                // order.
                gameObject.SetSortingLayer(MTAnimKit.MTAnimSortingLayerName.Default);
                gameObject.SetSortingOrder(0);
                EffectController.Current.PlayElimElementEffect(this);
                break;

            default:
                break;
        }
    }


    private void Fly()
    {
        ShowAnim("flying", true);
        GameObject go = this.gameObject;
        // The key is placed at its own cell, x as column and y as row, at the grid's depth between
        // item tops and effects.
        Vector3 startPos = new Vector3(element.col, element.row, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
        transform.localPosition = startPos;

        // The target is the door's offset from the key's cell plus (0.5, 0.2), e.g. a key at
        // column 2, row 1 and a door at column 6, row 4 give (4.5, 3.2).
        Vector3 destPos = new Vector3(door.col - startPos.x + 0.5f, door.row - startPos.y + 0.2f, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());
		// Squared grid distance is mapped from 1..120 onto 0..1, so the flight lasts 1.0s up to
		// FLY_TIME_MAX; e.g. 3 rows and 4 columns away gives 25, f ≈ 0.20 and about 1.16s.
		var f = Mathf.InverseLerp(1.0f, 120.0f, new Vector2(door.row - element.row, door.col - element.col).sqrMagnitude);
        _flyTime = Mathf.Lerp(1.0f, FLY_TIME_MAX, f);
        // Passed by reference so the door can change the duration before the curve and the effect
        // use it.
        door.CorrectFlyTime(ref _flyTime);
        AnimCurveInfo info = new AnimCurveInfo(go, destPos.x, destPos.y, 1f, 1f, _flyTime);
        AnimCurveManager.Current.CurveFlyTo(info, "KeyCurve");
        gameObject.SetSortingLayer(MTAnimKit.MTAnimSortingLayerName.AboveGrid);
        gameObject.SetSortingOrder(-40);

        // The effect lives as long as the flight and is parented with a reset local transform so
        // it rides at the key's origin.
        _effFlyingObj = EffectController.Current.ShowEffectAndDestroy("Effects/Particle/Door/key_flying", 0, 0, 0f, _flyTime, 1.0f);
        _effFlyingObj.transform.SetParent(transform);
        _effFlyingObj.transform.localScale = Vector3.one;
        _effFlyingObj.transform.localPosition = Vector3.zero;
        _effFlyingObj.transform.localRotation = Quaternion.identity;

    }

    public bool IsDone()
    {
        return _state == State.Died;
    }



}
