/*
 * Global cutscene event that starts playback of the Cutscene set in its cutscene field when fired;
 * an empty field makes the trigger do nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// Plays a Cutscene
		/// </summary>
		[CutsceneItem("Cutscene", "Play Cutscene", CutsceneItemGenre.GlobalItem)]
		public class PlayCutscene : CinemaGlobalEvent
		{
				public Cutscene cutscene;
		
				public PlayCutscene ()
				{
			
				}
		
				public override void Trigger ()
				{
						if (cutscene != null)
						{
							cutscene.Play();
						}
				}
		}
}
