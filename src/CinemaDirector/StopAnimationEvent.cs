/*
 * Stops the named clip on the actor's legacy Animation component when triggered. Reverse is empty,
 * so the clip is not restarted when going backwards.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animation", "Stop Animation", CutsceneItemGenre.ActorItem)]
	public class StopAnimationEvent : CinemaActorEvent
	{
		public string Animation = string.Empty;

		public override void Trigger(GameObject actor)
		{
			if (actor != null)
			{
				Animation anim = actor.GetComponent<Animation>();
				if(!anim)
				{
					return;
				}
				anim.Stop(Animation);
			}
		}
		
		public override void Reverse(GameObject actor)
		{
			
		}
	}
}
