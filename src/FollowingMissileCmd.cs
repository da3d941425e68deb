/*
 * Moves a missile object toward a target element view under constant acceleration. When the
 * squared distance falls below a threshold the target shrinks once. When the target is within one
 * step, the missile snaps onto it and the command finishes, and Done invokes the arrival callback
 * if one was given. The clover constructor uses the clover itself as the missile, sets no callback
 * and sets a starting speed, acceleration and shrink threshold. The general constructor leaves the
 * threshold at 0, so a squared distance can never be below it and the target never shrinks.
 */
using QuabeRex.Actions;
using UnityEngine;

public class FollowingMissileCmd : BaseCommand
{
    public delegate void OnMissileArrived();

    private OnMissileArrived _missileArrivedCallback;

    private float _acceleration;
    private float _velocity;
    private GameObject _missile;
    private Element _cloverView;
    private Element _elementView;

    private float _distanceToScaleTarget;

    private Vector3 vecBetweenMissileAndTarget
    {
        get { return _elementView.transform.localPosition - _missile.transform.localPosition; }
    }

    /// <summary>
    /// Используется только для клеверов, так как анимация нужна для них.
    /// </summary>
    /// <param name="clover">Клевер в талии.</param>
    /// <param name="elemView">Цель для ракеты.</param>
    public FollowingMissileCmd(Element clover, Element elemView)
        : this(clover.gameObject, elemView, null, 0f, 0f)
    {
        _cloverView = clover;
        _velocity = 2f;
        _acceleration = 5f;
        _distanceToScaleTarget = 0.8f;
    }

    public FollowingMissileCmd(GameObject missile, Element elemView, OnMissileArrived callback, float velocity, float acceleration)
    {
        _missile = missile;
        _elementView = elemView;
        _missileArrivedCallback = callback;
        _acceleration = acceleration;
        _velocity = velocity;
    }

    public override void Start()
    {
        base.Start();

        if (_cloverView != null)
        {
            _cloverView.ShowAnim("cloverA_flying", true);
        }
    }

    public override void Update(float deltaTime)
    {
        // A destroyed Unity object compares equal to null, so the command ends here instead of
        // touching a missing transform.
        if(_elementView == null)
        {
            Debug.LogErrorFormat("target{0} was destroyed at {1}",_elementView,Time.frameCount);
            Done();
            return;
        }
        base.Update(deltaTime);

        float newVelocity = _velocity + (_acceleration * deltaTime);
        // The step uses the average of the old and new speed. For example, speed 2, acceleration 5
        // and a 0.1 s frame give a new speed of 2.5 and a step of 0.225.
        float deltaDistance = (_velocity + newVelocity) / 2 * deltaTime;
        _velocity = newVelocity;

        float distanceMod = vecBetweenMissileAndTarget.sqrMagnitude;

        // The comparison uses the squared distance: the threshold 0.8 means a real distance below
        // about 0.894.
        if (distanceMod < _distanceToScaleTarget)
        {
            ScaleDownTarget();
            // Чтобы предотвратить повторное уменьшение.
            _distanceToScaleTarget = -1;
        }

        // Squared distance is compared with the squared step to avoid a square root. Snapping onto
        // the target keeps the missile from passing it.
        if (distanceMod < deltaDistance * deltaDistance)
        {
            _missile.transform.localPosition = _elementView.transform.localPosition;
            Done();
        }
        else
        {
            Vector2 stepVec = deltaDistance * vecBetweenMissileAndTarget.normalized;
            _missile.transform.localPosition += new Vector3(stepVec.x, stepVec.y, 0f);
        }
    }

    protected override void Done()
    {
        if (_missileArrivedCallback != null)
        {
            _missileArrivedCallback();
        }

        base.Done();
    }

    private void ScaleDownTarget()
    {
        float curSize = _elementView.transform.localScale.x;
        var scaleAction = new MTScaleTo(0.15f, curSize * 0.5f);
        _elementView.RunActions(scaleAction);
    }

    private void RotateToTarget()
    {
        // The missile is turned about z so that its local x axis points at the target.
        Vector2 vecToTarget = vecBetweenMissileAndTarget;
        _missile.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(vecToTarget.y, vecToTarget.x) * Mathf.Rad2Deg);
    }
}
