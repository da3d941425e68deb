using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Turns the object to the given local Euler angles, each axis the short way round.
    /// </summary>
    public class MTRotateTo : MTFiniteTimeAction
    {
        private readonly Vector3 _angles;

        public MTRotateTo(float duration, Vector3 angles)
            : base(duration)
        {
            _angles = angles;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTRotateToState(this, target, _angles);
        }
    }
}
