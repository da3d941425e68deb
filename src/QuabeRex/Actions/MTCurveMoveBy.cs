using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the object's local position along a direction by the amount an animation curve
    /// gives at each moment (curve time in seconds from the action's start).
    /// </summary>
    public class MTCurveMoveBy : MTFiniteTimeAction
    {
        private readonly AnimationCurve _curve;
        private readonly Vector2 _direction;

        public MTCurveMoveBy(AnimationCurve curve, float duration, Vector2 direction)
            : base(duration)
        {
            _curve = curve;
            _direction = direction;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTCurveMoveByState(this, target, _curve, _direction);
        }
    }
}
