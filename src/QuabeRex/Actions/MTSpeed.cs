using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action with its clock scaled: speed 2 plays it in half the time. The speed can be
    /// changed while it runs through the MTSpeedState that RunAction returns.
    /// </summary>
    public class MTSpeed : MTFiniteTimeAction
    {
        public MTSpeed(MTFiniteTimeAction action, float speed)
            : base(action.Duration / speed)
        {
            InnerAction = action;
            Speed = speed;
        }

        public MTFiniteTimeAction InnerAction { get; private set; }

        public float Speed { get; private set; }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTSpeedState(this, target);
        }
    }
}
