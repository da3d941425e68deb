using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Waits the given time, then destroys the object the action runs on.
    /// </summary>
    public class MTDestroy : MTFiniteTimeAction
    {
        public MTDestroy(float delay = 0f)
            : base(delay)
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTDestroyState(this, target);
        }
    }
}
