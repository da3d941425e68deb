/*
 * Rewinds the named clip on the actor's legacy Animation component to its start when triggered.
 * Reverse does nothing, and actors without that component are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animation", "Rewind Animation", CutsceneItemGenre.ActorItem)]
	public class RewindAnimationEvent : CinemaActorEvent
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
				anim.Rewind(Animation);
			}
		}
		
		public override void Reverse(GameObject actor)
		{
			
		}
	}
}
