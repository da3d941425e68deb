using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the object's local position by an offset from where it is when the action starts.
    /// </summary>
    public class MTMoveBy : MTFiniteTimeAction
    {
        private readonly Vector3 _offset;

        public MTMoveBy(float duration, Vector3 offset)
            : base(duration)
        {
            _offset = offset;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTMoveState(this, target, target.transform.localPosition + _offset, false);
        }
    }
}
