/*
 * Plays the add-steps reward as a small state machine. Show sets the icon and starts the Spine
 * "strike" animation. The first Spine event moves to EffectFlying, which plays the top bar's add
 * animation and sound. After 1.6 seconds it moves to DestroyWaiting, which starts the level, and
 * after 1.0 more second the object goes back to the pool. Without an assigned Spine animation,
 * Show goes straight to DestroyWaiting, so the level still starts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelAddStepAds : MonoBehaviour
{
    private enum State
    {
        None,
        SpinePlaying,
        EffectFlying,
        DestroyWaiting
    }

    [SerializeField] private Spine.Unity.SkeletonAnimation _animSpine;
    [SerializeField] private SpriteRenderer _addStepIcon;

    State _state;
    float _stateTime;

    public void Show(int step)
    {
        if (_animSpine == null)
        {
            MTDebug.LogError("动画未赋值");
            SetStatue(State.DestroyWaiting);
            return;
        }

        // The step count decides which add-step icon is built.
        _addStepIcon.sprite = AssetUtility.CreateSystemItem(SysteItemType.AddStep, step);

        // Any event from any track counts. Only the first one matters, because OnAnimationEvent
        // acts only in SpinePlaying.
        _animSpine.AnimationState.Event += OnAnimationEvent;

        SetStatue(State.SpinePlaying);

        SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/AutoDownloadNotBlock/StartBoxAds/ding.wav", 0f, 1f, false);
    }

    void OnAnimationEvent(Spine.TrackEntry entry, Spine.Event e)
    {
        if (_state == State.SpinePlaying)
        {
            SetStatue(State.EffectFlying);
        }
    }

    private void Update()
    {
        // Timeline after the Spine event: 1.6 s in EffectFlying, then 1.0 s in DestroyWaiting,
        // giving 2.6 s before the pool destroy.
        _stateTime += Time.deltaTime;
        switch (_state)
        {
            case State.DestroyWaiting:
                {
                    if (_stateTime >= 1.0f)
                    {
                        AssetUtility.PoolDestroy(gameObject, 0f, false);
                    }
                }
                break;
            case State.EffectFlying:
                {
                    if (_stateTime >= 1.6f)
                    {
                        SetStatue(State.DestroyWaiting);
                    }
                }
                break;
        }
    }

    private void SetStatue(State s)
    {
        // Entry actions run only on a real change of state, which also resets the timer.
        if (_state == s)
            return;

        _state = s;
        _stateTime = 0;

        switch (_state)
        {
            case State.EffectFlying:
                {
                    Vector3 pos = transform.position;

                    LevelTopBar.Current.PlayAdd5Animation(pos, 1.2f);
                    SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/AutoDownloadNotBlock/StartBoxAds/Gameplay_AddMoves3.wav", 0.9f, 1f, false);
                }
                break;
            case State.SpinePlaying:
                {
                    SpineUtil.PlayAnim(_animSpine, "strike", false, 0f);
                }
                break;
            case State.DestroyWaiting:
                {
                    // The level is started only when a LevelController exists.
                    if (LevelController.Current != null)
                    {
                        LevelController.Current.LevelDoStart();
                    }
                }
                break;
        }
    }

}
