using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// A turn's run: each Euler angle moves by the shortest difference to its end value (350 to
    /// 10 degrees turns by +20).
    /// </summary>
    public class MTRotateToState : MTFiniteTimeActionState
    {
        private readonly Vector3 _start;
        private readonly Vector3 _delta;

        public MTRotateToState(MTFiniteTimeAction action, GameObject target, Vector3 angles)
            : base(action, target)
        {
            _start = target.transform.localEulerAngles;
            _delta = new Vector3(ShortDelta(_start.x, angles.x), ShortDelta(_start.y, angles.y), ShortDelta(_start.z, angles.z));
        }

        private static float ShortDelta(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        public override void Update(float time)
        {
            Target.transform.localEulerAngles = _start + _delta * time;
        }
    }
}
