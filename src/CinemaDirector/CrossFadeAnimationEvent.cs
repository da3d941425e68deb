/*
 * Cross-fades the actor's legacy Animation component to the named clip when triggered. Actors
 * without that component are skipped, and Reverse does nothing.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animation", "Cross Fade Animation", CutsceneItemGenre.ActorItem)]
	public class CrossFadeAnimationEvent : CinemaActorEvent
	{
		public string Animation = string.Empty;
		public PlayMode PlayMode;
		public float TargetWeight = 1.0f;
		
		public override void Trigger(GameObject actor)
		{
			if (actor != null)
			{
				Animation anim = actor.GetComponent<Animation>();
				if(!anim)
				{
					return;
				}
				// The second argument of CrossFade is the fade length in seconds, so TargetWeight
				// sets how long the blend takes (1 second by default).
				anim.CrossFade(Animation, TargetWeight, PlayMode);
			}
		}
		
		public override void Reverse(GameObject actor)
		{

		}
	}
}
