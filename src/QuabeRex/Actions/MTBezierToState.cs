using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A Bezier move's run: B(t) = (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t) t^2 P2 + t^3 P3, with P0
    /// the local position at the start.
    /// </summary>
    public class MTBezierToState : MTFiniteTimeActionState
    {
        private readonly Vector3 _start;
        private readonly MTBezierConfig _config;

        public MTBezierToState(MTFiniteTimeAction action, GameObject target, MTBezierConfig config)
            : base(action, target)
        {
            _start = target.transform.localPosition;
            _config = config;
        }

        public override void Update(float time)
        {
            float u = 1f - time;
            Target.transform.localPosition = _start * (u * u * u)
                + _config.ControlPoint1 * (3f * u * u * time)
                + _config.ControlPoint2 * (3f * u * time * time)
                + _config.EndPosition * (time * time * time);
        }
    }
}
