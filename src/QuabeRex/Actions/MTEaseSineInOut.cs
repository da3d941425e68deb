using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Slow at both ends, fastest in the middle, along half a cosine wave.
    /// </summary>
    public class MTEaseSineInOut : MTActionEase
    {
        public MTEaseSineInOut(MTFiniteTimeAction action)
            : base(action)
        {
        }

        protected internal override float Ease(float time)
        {
            return -0.5f * (Mathf.Cos(Mathf.PI * time) - 1f);
        }
    }
}
