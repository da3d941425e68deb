using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the object's local position along a cubic Bezier curve from where it is to the
    /// config's end point, bent toward its two control points.
    /// </summary>
    public class MTBezierTo : MTFiniteTimeAction
    {
        private readonly MTBezierConfig _config;

        public MTBezierTo(float duration, MTBezierConfig config)
            : base(duration)
        {
            _config = config;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTBezierToState(this, target, _config);
        }
    }
}
