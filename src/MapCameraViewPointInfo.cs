/*
 * Moves a map camera from wherever it is when Tigger is called to a fixed target position and,
 * optionally, a target orthographic size over a set time. Tigger must run before Update, since it
 * records the start values that Update interpolates from; NeedTime reports the remaining time.
 */
using UnityEngine;

public class MapCameraViewPointInfo
{
    public delegate float TimeFunc(float time);

    private Vector3 _target;
    private float _targetOrthographicSize;
    private float _timeLength;
    private Vector3 _start;
    private float _startOrthographicSize;
    private float _timeCount;
    private TimeFunc _timeFunc;

    public MapCameraViewPointInfo(Vector3 target, float targetOrthographicSize, float timeLength, TimeFunc timeFunc)
    {
        _target = target;
        _targetOrthographicSize = targetOrthographicSize;
        _timeLength = timeLength;
        _timeFunc = timeFunc;
    }

    public void Tigger(MapCamera mapCamera)
    {
        _start = mapCamera.camera.transform.localPosition;
        _startOrthographicSize = mapCamera.camera.orthographicSize;
        _timeCount = 0;
    }

    public void Update(MapCamera mapCamera, float delt)
    {
        _timeCount += delt;
        // Mathf.Lerp clamps its fraction to 0..1, so progress stops at 1 once time runs out; with
        // a length of 2, after 1.5 it is 0.75 before the optional easing function reshapes it.
        var progress = Mathf.Lerp(0, 1, _timeCount / _timeLength);
        if (_timeFunc != null)
        {
            progress = _timeFunc(progress);
        }
        mapCamera.camera.transform.localPosition = Vector3.Lerp(_start, _target, progress);
        // A target size of zero or less leaves the orthographic size as it is.
        if (_targetOrthographicSize > 0)
        {
            mapCamera.camera.orthographicSize = Mathf.Lerp(_startOrthographicSize, _targetOrthographicSize, progress);
        }
    }

    public Vector3 Target
    {
        get { return _target; }
    }

    public float NeedTime()
    {
        // Returns -1 when the duration is not positive or has been passed; at exactly the duration
        // it returns 0.
        if (_timeLength <= 0 || _timeCount > _timeLength)
        {
            return -1;
        }
        return _timeLength - _timeCount;
    }
}
