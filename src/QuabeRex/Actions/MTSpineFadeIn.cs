using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades in the Spine skeletons on the object and its children, from their alpha to opaque.
    /// </summary>
    public class MTSpineFadeIn : MTFiniteTimeAction
    {
        public MTSpineFadeIn(float duration = 0f)
            : base(duration)
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTSpineFadeState(this, target, 1f);
        }
    }
}
