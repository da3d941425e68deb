/*
 * Global cutscene event that pauses the Cutscene set in its cutscene field, which can differ from
 * the owning cutscene; nothing happens while the owning cutscene is skipping or the field is
 * empty.
 */
using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// Pauses a Cutscene
		/// </summary>
		[CutsceneItem("Cutscene", "Pause Cutscene", CutsceneItemGenre.GlobalItem)]
		public class PauseCutscene : CinemaGlobalEvent
		{
				public Cutscene cutscene;
		
				public PauseCutscene ()
				{
			
				}
		
				public override void Trigger ()
				{	
						if( this.Cutscene.State == Cutscene.CutsceneState.Skipping )
						{
							return;
						}
						
						if (cutscene != null)
						{
							cutscene.Pause();
						}
				}
		}
}
