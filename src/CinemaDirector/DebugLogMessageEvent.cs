/*
 * Global cutscene event that writes its message field to the Unity console as a normal log when
 * fired, and the same text prefixed with "Reverse: " when the timeline runs backwards.
 */
using UnityEngine;

namespace CinemaDirector
{
    /// <summary>
    /// Sends a Unity Log
    /// </summary>
    [CutsceneItem("Debug", "Log Message", CutsceneItemGenre.GlobalItem)]
    public class DebugLogMessageEvent : CinemaGlobalEvent
    {
        public string message = "Log Message";

        public DebugLogMessageEvent()
        {

        }

        public override void Trigger()
        {
            Debug.Log(message);
        }

        public override void Reverse()
        {
            Debug.Log(string.Format("Reverse: {0}", message));
        }
    }
}
