/*
 * Animates one map button inside a MapButtonEntryContainer. The container assigns the button a row
 * index, and the button slides horizontally between the container's on-screen and off-screen x
 * positions while easing vertically to its row. SetIndex starts both motions, AutoShow and
 * AutoHide start slides through SetState, and Update advances them each frame. Layout values and
 * curves come from the container, so SetContainer must run before SetIndex, AutoShow or AutoHide.
 * Subclasses fill in UpdateView and OnClick, and CompareTo orders entries by the controller's
 * per-type order value.
 */
using System;
using UnityEngine;

public class MapButtonEntry : MonoBehaviour, IComparable<MapButtonEntry>
{
    /// <summary>
    /// None lasts until the first SetIndex, which parks the button off-screen in Hide.
    /// </summary>
    public enum State
    {
        None = 0,
        Hide = 1,
        SlideIn = 2,
        SlideOut = 3,
        Stay = 4,
    }

    protected State state;

    private MapButtonEntryContainer _container;
    private Transform _content;
    private float _delayTimeSlideInOut;
    private RectTransform _rTrans;
    private Vector2 _targetAnchroedPos;
    private float _posBefroreMove;
    private float _posBefroreMoveY;
    /// <summary>
    /// Starts at -1 so that the first SetIndex, even with index 0, is not skipped as unchanged.
    /// </summary>
    private int _index = -1;
    private float _slideTime = 0.6f;
    private float _slideTimeCur = 0.6f;
    private float _slideTimeOut = 0.4f;
    private float _moveUpTime = 0.3f;
    /// <summary>
    /// Seconds into the vertical move; a negative value means no vertical move is running.
    /// </summary>
    private float _moveUpTimeCur = 0.3f;

    private AnimationCurve containerCurve
    {
        get { return _container.inCurveAction; }
    }

    private float offsetInScreen
    {
        get { return _container.poxXInScreen; }
    }

    private float offsetOutScreen
    {
        get { return _container.posXOutScreen; }
    }

    /// <summary>
    /// With maxShowCount 4, rows 0 to 3 may show and row 4 onward stays hidden.
    /// </summary>
    private bool IndexOutOfRange()
    {
        return _index >= _container.maxShowCount;
    }

    /// <summary>
    /// Ignored while the container is hidden, while the row is beyond maxShowCount, or while the
    /// button is already sliding in or resting on screen.
    /// </summary>
    public void AutoShow(float delayTime = 0f)
    {
        if (!_container.isShowing)
        {
            return;
        }
        if (IndexOutOfRange())
        {
            return;
        }
        if (state == State.SlideIn || state == State.Stay)
        {
            return;
        }
        _delayTimeSlideInOut = delayTime;
        SetState(State.SlideIn);
    }

    public void AutoHide(float delayTime = 0f)
    {
        if (state == State.Hide || state == State.SlideOut)
        {
            return;
        }
        _delayTimeSlideInOut = delayTime;
        SetState(State.SlideOut);
    }

    /// <summary>
    /// Starting from the current x lets a slide that interrupts another continue from where the
    /// button is.
    /// </summary>
    private void SetMoveTargetX(float x)
    {
        _targetAnchroedPos.x = x;
        _posBefroreMove = _rTrans.anchoredPosition.x;
        _slideTimeCur = 0f;
    }

    private void SetState(State s)
    {
        if (state == s)
        {
            return;
        }
        state = s;
        switch (state)
        {
            case State.Hide:
                break;
            case State.SlideIn:
                if (_container.isShowing)
                {
                    SetMoveTargetX(offsetInScreen);
                }
                break;
            case State.SlideOut:
                SetMoveTargetX(offsetOutScreen);
                break;
            case State.Stay:
                break;
        }
    }

    /// <summary>
    /// Vertical easing runs before the delay check, so a row change animates even while a slide
    /// waits out its delay.
    /// </summary>
    private void UpdateEntryAnim()
    {
        if (_moveUpTimeCur >= 0f)
        {
            _moveUpTimeCur += Time.deltaTime;
            float progress = _moveUpTimeCur / _moveUpTime;
            if (progress >= 1f)
            {
                progress = 1f;
                _moveUpTimeCur = -1f;
            }
            _rTrans.anchoredPosition = new Vector2(_rTrans.anchoredPosition.x,
                _posBefroreMoveY + (_targetAnchroedPos.y - _posBefroreMoveY) * _container.upCurveAction.Evaluate(progress));
        }

        if (_delayTimeSlideInOut > 0f)
        {
            _delayTimeSlideInOut -= Time.deltaTime;
            return;
        }

        switch (state)
        {
            case State.Hide:
                break;
            case State.SlideIn:
                {
                    _slideTimeCur += Time.deltaTime;
                    if (_slideTimeCur > _slideTime)
                    {
                        _slideTimeCur = _slideTime;
                    }
                    float slideProgress = _slideTimeCur / _slideTime;
                    // x = start + (target - start) * (1 - curve); with start -300, target 20 and
                    // curve value 0.25, x = -300 + 320 * 0.75 = -60.
                    _rTrans.anchoredPosition = new Vector2(
                        _posBefroreMove + (_targetAnchroedPos.x - _posBefroreMove) * (1f - containerCurve.Evaluate(slideProgress)),
                        _rTrans.anchoredPosition.y);
                    if (slideProgress > 0.9999f)
                    {
                        SetState(State.Stay);
                    }
                    break;
                }
            case State.SlideOut:
                {
                    _slideTimeCur += Time.deltaTime;
                    if (_slideTimeCur > _slideTimeOut)
                    {
                        _slideTimeCur = _slideTimeOut;
                    }
                    float slideProgress = _slideTimeCur / _slideTimeOut;
                    _rTrans.anchoredPosition = new Vector2(
                        _posBefroreMove + (_targetAnchroedPos.x - _posBefroreMove) * (1f - containerCurve.Evaluate(slideProgress)),
                        _rTrans.anchoredPosition.y);
                    if (slideProgress >= 0.9999f)
                    {
                        SetState(State.Hide);
                    }
                    break;
                }
            case State.Stay:
                break;
        }
    }

    protected virtual void Awake()
    {
        _rTrans = GetComponent<RectTransform>();
        _content = transform.Find("Content");
    }

    protected virtual void Start()
    {
        UpdateView();
    }

    protected virtual void Update()
    {
        UpdateEntryAnim();
    }

    public virtual void OnClick()
    {
    }

    /// <summary>
    /// Lower order values sort first; List.Sort is not stable, so entries with equal values have no
    /// guaranteed relative order.
    /// </summary>
    public virtual int CompareTo(MapButtonEntry comparePart)
    {
        int selfOrder = MapButtonEntryController.GetEntryOrderValue(GetType());
        int otherOrder = MapButtonEntryController.GetEntryOrderValue(comparePart.GetType());
        return selfOrder - otherOrder;
    }

    public virtual void UpdateView()
    {
    }

    public void SetContainer(MapButtonEntryContainer container)
    {
        _container = container;
    }

    /// <summary>
    /// Target y is -itemHeight * index, e.g. -200 for itemHeight 100 and index 2. The first call
    /// parks the button off-screen at its row with no vertical move. Every call then shows or hides
    /// the button by maxShowCount, and a changed row eases from the current y.
    /// </summary>
    public void SetIndex(int index)
    {
        if (index == _index)
        {
            return;
        }
        _index = index;
        float targetY = -_container.itemHeight * index;
        if (state == State.None)
        {
            _rTrans.anchoredPosition = new Vector2(offsetOutScreen, targetY);
            _moveUpTimeCur = -1f;
            SetState(State.Hide);
        }

        if (IndexOutOfRange())
        {
            AutoHide(0f);
        }
        else
        {
            AutoShow(0f);
        }

        if (targetY != _rTrans.anchoredPosition.y)
        {
            _posBefroreMoveY = _rTrans.anchoredPosition.y;
            _targetAnchroedPos = new Vector2(_targetAnchroedPos.x, targetY);
            _moveUpTimeCur = 0f;
        }
        else
        {
            _moveUpTimeCur = -1f;
        }
    }

    /// <summary>
    /// The container destroys this GameObject, then re-sorting gives the remaining entries new
    /// rows.
    /// </summary>
    public void DestroyEntry()
    {
        if (_container.TryDestroyEntry(GetType()))
        {
            _container.SortIconList();
        }
    }

    public Transform GetContent()
    {
        return _content;
    }
}
