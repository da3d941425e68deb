/*
 * Asks the current SpringTreeMapController to set its water can position when triggered. It
 * ignores the actor and does nothing if no controller is current.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Spine/SpringActivity", "Spring Move Water Can Position", CutsceneItemGenre.ActorItem)]
	public class SpringSetWaterCanPosEvent : CinemaActorEvent
	{
		public bool loop = false;
		public float startTime = 0;
		
		public override void Trigger(GameObject actor)
		{
			if(null == SpringTreeMapController.Current)
			{
				return;
			}
			SpringTreeMapController.Current.SetWaterCanPos();
		}
	}
}
