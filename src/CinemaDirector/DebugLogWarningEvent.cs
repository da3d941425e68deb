/*
 * Global cutscene event that writes its message field to the Unity console as a warning when
 * fired, and the same text prefixed with "Reverse: " when played backwards.
 */
using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// Sends a Unity LogWarning
		/// </summary>
		[CutsceneItem("Debug", "Log Warning", CutsceneItemGenre.GlobalItem)]
		public class DebugLogWarningEvent : CinemaGlobalEvent
		{
				public string message = "Warning Message";
		
				public DebugLogWarningEvent ()
				{
			
				}
		
				public override void Trigger ()
				{
						Debug.LogWarning (message);
				}
				
				public override void Reverse ()
				{
						Debug.LogWarning (string.Format("Reverse: {0}", message));
				}
		}
}
