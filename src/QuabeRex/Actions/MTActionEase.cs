using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action over the same duration with its time bent by an easing curve.
    /// </summary>
    public abstract class MTActionEase : MTFiniteTimeAction
    {
        protected MTActionEase(MTFiniteTimeAction action)
            : base(action.Duration)
        {
            InnerAction = action;
        }

        public MTFiniteTimeAction InnerAction { get; private set; }

        /// <summary>Maps normalized time 0..1 to eased time (0 at 0, 1 at 1).</summary>
        protected internal abstract float Ease(float time);

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTActionEaseState(this, target);
        }
    }
}
