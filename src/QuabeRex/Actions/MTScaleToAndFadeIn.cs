using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Scales to the given local scale while fading in, over the same time.
    /// </summary>
    public class MTScaleToAndFadeIn : MTSpawn
    {
        public MTScaleToAndFadeIn(float duration, Vector3 scale)
            : base(new MTScaleTo(duration, scale), new MTFadeIn(duration))
        {
        }
    }
}
