/*
 * Drives a Spine-animated train through a timed cycle: delay, arrive, stop, leave, hide.
 * StartTrain stores the timings and station position and enters Delaying. Update then counts
 * _lastTime down, but only while the game is in the map scene, and moves to the next state when it
 * reaches zero. SetState shows or hides the skeleton, plays the matching clip and sound, and
 * reloads _lastTime with that phase's length, so each countdown is fixed on entry. A click during
 * Stop sends the train away early.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using QuabeRex.Actions;
using Spine.Unity;

public class MapTrainObject: MonoBehaviour
{
    public enum TrainState
    {
        Init,
        Delaying,               //延迟出现
        Coming,                 //进站状态
        Stop,                   //停站状态
        Leaving,                //出站状态
        Hide,                   //隐藏状态
    }


    [SerializeField]
    private SkeletonAnimation _spineAnim;

    [Tooltip("火车进站动画名")]
    [SerializeField]
    private string _trainComingAnim = string.Empty;

    [Tooltip("火车离开车站的动画名")]
    [SerializeField]
    private string _trainLeavingAnim = string.Empty;

    [Tooltip("火车停下来的动画名")]
    [SerializeField]
    private string _trainStopAnim = string.Empty;

    [Tooltip("进站音效")]
    [SerializeField]
    private AudioClip _inStationSound;

    [Tooltip("出站音效")]
    [SerializeField]
    private AudioClip _outStationSound;

    [Tooltip("出站时的响铃音效")]
    [SerializeField]
    private AudioClip _bellStationSound;


    /// <summary>
    /// Starts at Init, the enum default, and Update does nothing until StartTrain is called.
    /// </summary>
    private TrainState _currState;

    private float _minComeDelayTime = 5f;
    private float _maxComeDelayTime = 20f;

    /// <summary>
    /// Seconds left in the current state; Update counts it down and SetState resets it on each
    /// change.
    /// </summary>
    private float _lastTime;

    private float _stopTime;
    private Vector3 _stationPos;
    private bool _canAutoShowWhenLeaving = true;
    private float _autoShowDelayTimeWhenLeaving;

    public void StartTrain(float minComeDelayTime, float maxComeDelayTime, 
        float stopTime, Vector3 stationPos, bool canAutoShowWhenLeaving, float autoShowDelayTimeWhenLeaving)
    {
        _minComeDelayTime = minComeDelayTime;
        _maxComeDelayTime = maxComeDelayTime;

        // The first arrival waits a random time drawn by MTRandom between the two bounds, for
        // example between 5 and 20 seconds with the defaults.
        _lastTime = MTRandom.GetRandomFloat(_minComeDelayTime, _maxComeDelayTime);
        _stopTime = stopTime;
        _stationPos = stationPos;
        _canAutoShowWhenLeaving = canAutoShowWhenLeaving;
        _autoShowDelayTimeWhenLeaving = autoShowDelayTimeWhenLeaving; 

        SetState(TrainState.Delaying);

    }

    public void OnClick()
    {
        if(_currState == TrainState.Stop)
        {
            SetState(TrainState.Leaving);
        }
    }


    private void SetState(TrainState state)
    {
        // Re-entering the current state is ignored. StartTrain sets _lastTime itself before
        // calling here, so a restart while already Delaying still gets a new delay but the train
        // is not moved back to the station.
        if(_currState == state)
        {
            return;
        }

        _currState = state;

        switch (_currState)
        {
            case TrainState.Delaying:
                _spineAnim.gameObject.SetActive(false);
                this.transform.position = _stationPos;

                break;
            case TrainState.Coming:
                _spineAnim.gameObject.SetActive(true);
                PlayAnim(_trainComingAnim, false);
                // Coming lasts exactly as long as the arrival clip, so Stop begins when that clip
                // ends.
                _lastTime = GetAnimLength(_trainComingAnim);

                SoundManager.Instance.PlaySound(_inStationSound, 0, 1f, false);
                break;
            case TrainState.Stop:
                PlayAnim(_trainStopAnim, true);
                // Stop lasts the configured stop time unless a click triggers Leaving earlier.
                _lastTime = _stopTime;

                break;
            case TrainState.Leaving:
                PlayAnim(_trainLeavingAnim, false);
                _lastTime = GetAnimLength(_trainLeavingAnim);

                SoundManager.Instance.PlaySound(_outStationSound, 0, 1f, false);
                SoundManager.Instance.PlaySound(_bellStationSound, 0, 1f, false);

                break;


            case TrainState.Hide:
                _spineAnim.gameObject.SetActive(false);
                // Hide waits the auto-show delay. If auto-show is off, the train stays hidden
                // after the countdown until StartTrain is called again.
                _lastTime = _autoShowDelayTimeWhenLeaving;
                break;
        }
    }


    private void PlayAnim(string animName, bool isLoop)
    {
        _spineAnim.AnimationState.SetAnimation(0, animName, isLoop);
    }


    private float GetAnimLength(string animName)
    {
        // The clip name must exist in the skeleton data, because the result of FindAnimation is
        // used directly.
        return _spineAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(animName).Duration;
    }

    void Update()
    {
        if(_currState == TrainState.Init)
        {
            return;
        }

        // Timers freeze outside the map scene, so the cycle resumes where it stopped when the map
        // is shown again.
        if (QuabeRex.Singleton<GameManager>.Instance.CurrSceneType != SceneType.MapScene)
        {
            return;
        }

        _lastTime -= Time.deltaTime;

        switch(_currState)
        {
            case TrainState.Delaying:
                if(_lastTime <= 0)
                {
                    SetState(TrainState.Coming);
                }
                break;
            case TrainState.Coming:
                if(_lastTime <= 0)
                {
                    SetState(TrainState.Stop);
                }
                break;
            case TrainState.Stop:
                if (_lastTime <= 0)
                {
                    SetState(TrainState.Leaving);
                }
                break;
            case TrainState.Leaving:
                if (_lastTime <= 0)
                {
                    SetState(TrainState.Hide);
                }
                break;
            case TrainState.Hide:
                if(_lastTime <= 0 && _canAutoShowWhenLeaving)
                {
                    // Returns straight to Coming. The random Delaying wait and the move to the
                    // station only happen through StartTrain.
                    SetState(TrainState.Coming);
                }
                break;
        }
    }
}
