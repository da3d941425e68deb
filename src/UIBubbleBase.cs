using UnityEngine;

/// <summary>
/// A bubble over a map object (target), made by BubbleExtension.Bubble: it shows after a delay,
/// stays showTime seconds (for good when showTime is 0 or less), follows its target, stands
/// higher by paddingOffset when asked to, and keeps still while paused.
/// </summary>
public abstract class UIBubbleBase : MonoBehaviour
{
    public GameObject target;
    [SerializeField]
    protected GameObject _content;
    public float showTime = 3f;
    public Vector3 paddingOffset = new Vector3(0f, 0.5f, 0f);

    private float _delayLeft;
    private float _timeLeft;
    private bool _paused;
    private bool _usePadding;

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>True from Begin until the bubble hides.</summary>
    protected bool IsShowing { get; private set; }

    protected void Begin(float delay, bool usePadding, bool stays)
    {
        _delayLeft = Mathf.Max(0f, delay);
        _timeLeft = stays || showTime <= 0f ? -1f : showTime;
        _usePadding = usePadding;
        IsShowing = true;
        IsActive = true;
        SetContentShown(_delayLeft <= 0f);
        Follow();
    }

    public void Stop()
    {
        IsShowing = false;
        SetContentShown(false);
        IsActive = false;
    }

    public void PauseOrResume(bool pause)
    {
        _paused = pause;
    }

    public void SetUsePadding(bool usePadding)
    {
        _usePadding = usePadding;
        Follow();
    }

    private void Update()
    {
        if (!IsShowing || _paused)
        {
            return;
        }
        if (_delayLeft > 0f)
        {
            _delayLeft -= Time.deltaTime;
            if (_delayLeft <= 0f)
            {
                SetContentShown(true);
            }
            return;
        }
        if (_timeLeft > 0f)
        {
            _timeLeft -= Time.deltaTime;
            if (_timeLeft <= 0f)
            {
                Stop();
            }
        }
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (target != null)
        {
            transform.position = target.transform.position + (_usePadding ? paddingOffset : Vector3.zero);
        }
    }

    private void SetContentShown(bool shown)
    {
        if (_content != null)
        {
            _content.SetActive(shown);
        }
    }
}
