using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades out the Spine skeletons on the object and its children, from their alpha to clear.
    /// </summary>
    public class MTSpineFadeOut : MTFiniteTimeAction
    {
        public MTSpineFadeOut(float duration = 0f)
            : base(duration)
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTSpineFadeState(this, target, 0f);
        }
    }
}
