using System;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An action that lasts a fixed time (in seconds). It holds only what to do; each run on an
    /// object gets its own state from StartAction, so one action may run on several objects.
    /// </summary>
    public abstract class MTFiniteTimeAction
    {
        /// <summary>No tag: StopAction(tag) never matches it.</summary>
        public const int InvalidTag = -1;

        protected MTFiniteTimeAction(float duration)
        {
            Duration = Mathf.Max(0f, duration);
            Tag = InvalidTag;
        }

        public float Duration { get; protected set; }

        /// <summary>Lets a caller stop this action by tag (MTActionExtension.StopAction).</summary>
        public int Tag { get; set; }

        public virtual MTFiniteTimeAction Reverse()
        {
            throw new NotSupportedException();
        }

        protected internal abstract MTActionState StartAction(GameObject target);
    }
}
