/*
 * Plays preset camera shakes on the main camera. StartShake picks a CameraShakeData by index,
 * records the camera's local position and orthographic size, and copies the preset's curves and
 * amplitudes into fields. While isShaking, Update offsets the position by curve value times
 * distance and the size by curve value times sizeOffset, using the seconds since the start. Once
 * the latest curve key time has passed, Update restores the recorded position and size, and
 * StopShake does the same early. Start publishes the instance through the static Current.
 */
using UnityEngine;

/// <summary>
/// default camera shake
/// </summary>
[System.Serializable]
public class CameraShakeData
{
    public string name;
    public AnimationCurve animX;
    public AnimationCurve animY;
    public AnimationCurve CameraSize;
    public float distanceX;
    public float distanceY;
    public float sizeOffset;
}

public class CameraShake : MonoBehaviour
{
    [SerializeField]
    public CameraShakeData[] Shakes;
    private Transform ThisTransform;
    private Camera _mainCamera;

    /// <summary>
    /// Copies of the running preset's curves and amplitudes; ShakeTime is the largest key time
    /// among the three curves.
    /// </summary>
    private AnimationCurve animX;
    private AnimationCurve animY;
    private AnimationCurve CameraSize;
    private float ShakeTime;
    private bool isShaking;

    private float distanceX;
    private float distanceY;
    private float sizeOffset;

    /// <summary>
    /// Values recorded at StartShake and put back when the shake ends or is stopped.
    /// </summary>
    private Vector3 originalPos;
    private float startTime;
    private float originalSize;
    public static CameraShake Current;

    /// <summary>
    /// test
    /// </summary>
    public int TestIndex;

    void Start()
    {
        // Set on Start, so Current stays null until this component's first frame.
        Current = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (isShaking)
        {
            // Inclusive end: with a 0.5 s shake, the frame at exactly 0.5 s still evaluates the
            // curves, and the next frame restores.
            if (startTime + ShakeTime >= Time.time)
            {
                var x = originalPos.x + animX.Evaluate(Time.time - startTime) * distanceX;
                var y = originalPos.y + animY.Evaluate(Time.time - startTime) * distanceY;
                _mainCamera.transform.localPosition = new Vector3(x, y, originalPos.z);
                _mainCamera.orthographicSize = originalSize + CameraSize.Evaluate(Time.time - startTime) * sizeOffset;
            }
            else
            {
                isShaking = false;
                this.ThisTransform.localPosition = originalPos;
                _mainCamera.orthographicSize = originalSize;
            }
        }
    }

    public void StopShake()
    {
        if (isShaking)
        {
            isShaking = false;
            this.ThisTransform.localPosition = originalPos;
            _mainCamera.orthographicSize = originalSize;
        }
    }

    public void StartShake(int index = 0)
    {
        // A call during a running shake is ignored rather than restarting it.
        if (isShaking)
        {
            return;
        }

        _mainCamera = Camera.main;
        ThisTransform = _mainCamera.GetComponent<Transform>();
        // With no presets or an index at or past the end, nothing starts, though the camera and
        // its transform are still fetched.
        if (Shakes != null && index < this.Shakes.Length)
        {
            startTime = Time.time;
            this.originalPos = ThisTransform.localPosition;
            this.originalSize = _mainCamera.orthographicSize;
            CameraShakeData shake = Shakes[index];
            this.animX = shake.animX;
            this.animY = shake.animY;
            this.CameraSize = shake.CameraSize;
            // GetMaxDuration reads the fields, so the three curves must be assigned above first.
            this.ShakeTime = GetMaxDuration();
            this.distanceX = shake.distanceX;
            this.distanceY = shake.distanceY;
            this.sizeOffset = shake.sizeOffset;
            this.isShaking = true;
        }
    }

    /// <summary>
    /// Largest end time over the three active curves, e.g. curves ending at 0.3, 0.5 and 0.2 give
    /// 0.5; all empty gives 0.
    /// </summary>
    public float GetMaxDuration()
    {
        float duration = 0.0f;
        duration = Mathf.Max(duration, GetDuration(this.animX));
        duration = Mathf.Max(duration, GetDuration(this.animY));
        duration = Mathf.Max(duration, GetDuration(this.CameraSize));
        return duration;
    }

    /// <summary>
    /// Returns the greatest key time, or 0 for a curve with no keys.
    /// </summary>
    public float GetDuration(AnimationCurve ac)
    {
        float maxDuration = 0.0f;
        for (int i = 0; i < ac.length; i++)
        {
            maxDuration = Mathf.Max(maxDuration, ac.keys[i].time);
        }
        return maxDuration;
    }

    private void TestShake()
    {
        // Starts the preset chosen by the serialized TestIndex.
        StartShake(this.TestIndex);
    }
}
