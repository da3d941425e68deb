using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A curve move's run: local position = start + direction * curve(elapsed seconds).
    /// </summary>
    public class MTCurveMoveByState : MTFiniteTimeActionState
    {
        private readonly Vector3 _start;
        private readonly AnimationCurve _curve;
        private readonly Vector3 _direction;

        public MTCurveMoveByState(MTFiniteTimeAction action, GameObject target, AnimationCurve curve, Vector2 direction)
            : base(action, target)
        {
            _start = target.transform.localPosition;
            _curve = curve;
            _direction = direction;
        }

        public override void Update(float time)
        {
            Target.transform.localPosition = _start + _direction * _curve.Evaluate(time * Duration);
        }
    }
}
