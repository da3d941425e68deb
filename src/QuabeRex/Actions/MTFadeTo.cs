using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the object to an alpha (0 clear, 1 opaque): its CanvasGroup if it has one, else every
    /// UI graphic, sprite and Spine skeleton on it and its children.
    /// </summary>
    public class MTFadeTo : MTFiniteTimeAction
    {
        private readonly float _alpha;

        public MTFadeTo(float duration, float alpha)
            : base(duration)
        {
            _alpha = alpha;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTFadeState(this, target, _alpha);
        }
    }
}
