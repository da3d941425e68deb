using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Scales the object (its local scale) to the given scale; one number scales all three axes.
    /// </summary>
    public class MTScaleTo : MTFiniteTimeAction
    {
        private readonly Vector3 _scale;

        public MTScaleTo(float duration, Vector3 scale)
            : base(duration)
        {
            _scale = scale;
        }

        public MTScaleTo(float duration, float scale)
            : this(duration, new Vector3(scale, scale, scale))
        {
        }

        public MTScaleTo(float duration, float scaleX, float scaleY, float scaleZ)
            : this(duration, new Vector3(scaleX, scaleY, scaleZ))
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTScaleState(this, target, _scale);
        }
    }
}
