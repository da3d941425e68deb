using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves to a position (local, or world when isWorld) while fading in, over the same time.
    /// </summary>
    public class MTMoveToAndFadeIn : MTSpawn
    {
        public MTMoveToAndFadeIn(float duration, Vector3 position, bool isWorld = false)
            : base(new MTMoveTo(duration, position, isWorld), new MTFadeIn(duration))
        {
        }
    }
}
