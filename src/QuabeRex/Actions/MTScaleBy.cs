using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Multiplies the object's local scale by a factor, from its scale when the action starts.
    /// </summary>
    public class MTScaleBy : MTFiniteTimeAction
    {
        private readonly float _factor;

        public MTScaleBy(float duration, float factor)
            : base(duration)
        {
            _factor = factor;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTScaleState(this, target, target.transform.localScale * _factor);
        }
    }
}
