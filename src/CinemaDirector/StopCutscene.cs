/*
 * Global cutscene event that stops the Cutscene set in its cutscene field when fired; an empty
 * field makes the trigger do nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// Stops a Cutscene
		/// </summary>
		[CutsceneItem("Cutscene", "Stop Cutscene", CutsceneItemGenre.GlobalItem)]
		public class StopCutscene : CinemaGlobalEvent
		{
				public Cutscene cutscene;
		
				public StopCutscene ()
				{
			
				}
		
				public override void Trigger ()
				{
						if (cutscene != null)
						{
							cutscene.Stop();
						}
				}
		}
}
