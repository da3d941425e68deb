using System;
using System.Collections;
using UnityEngine;

namespace Hop
{
    /// <summary>
    /// Shortcuts over iTween for timers and value ticks that live on a GameObject: they stop with it.
    /// </summary>
    public static class iTweenUtils
    {
        /// <summary>
        /// Calls callback once after delay seconds.
        /// </summary>
        public static void CreateTimeout(GameObject go, float delay, Action callback)
        {
            iTween.ValueTo(go, new Hashtable
            {
                { "from", 0f },
                { "to", 1f },
                { "time", delay },
                { "easetype", iTween.EaseType.linear },
                { "oncomplete", callback }
            });
        }

        /// <summary>
        /// Moves a value from from to to over time seconds, linearly, handing each step to onUpdate.
        /// </summary>
        public static void TickValue(GameObject go, float time, float from, float to, Action<float> onUpdate, Action onComplete)
        {
            TickValue(go, time, from, to, iTween.EaseType.linear, onUpdate, onComplete);
        }

        public static void TickValue(GameObject go, float time, float from, float to, iTween.EaseType easeType, Action<float> onUpdate, Action onComplete)
        {
            iTween.ValueTo(go, new Hashtable
            {
                { "from", from },
                { "to", to },
                { "time", time },
                { "easetype", easeType },
                { "onupdate", onUpdate },
                { "oncomplete", onComplete }
            });
        }
    }
}
