using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Does nothing for the given time; in a sequence it holds back what follows.
    /// </summary>
    public class MTDelayTime : MTFiniteTimeAction
    {
        public MTDelayTime(float duration)
            : base(duration)
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTFiniteTimeActionState(this, target);
        }
    }
}
