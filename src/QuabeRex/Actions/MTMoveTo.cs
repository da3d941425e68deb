using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the object in a straight line to a position: its local position, or its world
    /// position when isWorld is true.
    /// </summary>
    public class MTMoveTo : MTFiniteTimeAction
    {
        private readonly Vector3 _position;
        private readonly bool _isWorld;

        public MTMoveTo(float duration, Vector3 position, bool isWorld = false)
            : base(duration)
        {
            _position = position;
            _isWorld = isWorld;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTMoveState(this, target, _position, _isWorld);
        }
    }
}
