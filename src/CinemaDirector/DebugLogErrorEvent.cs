/*
 * Global cutscene event that sends its message field to the Unity console as an error when fired,
 * and the same text prefixed with "Reverse: " when played backwards.
 */
using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// Sends a Unity LogError
		/// </summary>
		[CutsceneItem("Debug", "Log Error", CutsceneItemGenre.GlobalItem)]
		public class DebugLogErrorEvent : CinemaGlobalEvent
		{
				public string message = "Error Message";
		
				public DebugLogErrorEvent ()
				{
			
				}
		
				public override void Trigger ()
				{
						Debug.LogError (message);
				}
				
				public override void Reverse ()
				{
						Debug.LogError (string.Format("Reverse: {0}", message));
				}
		}
}
