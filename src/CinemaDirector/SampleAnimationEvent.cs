using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Sets an animation as playing and then sets the time to the custom time.
	/// Can be used to scrub between multiple animations.
	/// Can cause overlap issues if used with Animation tracks
	/// </summary>
	[CutsceneItem("Animation", "Sample Animation", CutsceneItemGenre.ActorItem)]
	public class SampleAnimationEvent : CinemaActorEvent
	{
		public string Animation = string.Empty;
		public float Time = 0.0f;
		
		public override void Trigger(GameObject actor)
		{
			if (actor != null)
			{
				Animation anim = actor.GetComponent<Animation>();
				if(!anim)
				{
					return;
				}
				// The named state must already exist on the component.
				anim[Animation].time = Time;
				// Enabled only for Sample, so the pose is fixed at Time and does not advance
				// afterwards.
				anim[Animation].enabled = true;
				anim.Sample();
				anim[Animation].enabled = false;
			}
		}
		
		public override void Reverse(GameObject actor)
		{
			
		}
	}
}
