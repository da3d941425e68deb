using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Play an animation.
	/// </summary>
	[CutsceneItem("Animation", "Play Animation", CutsceneItemGenre.ActorItem)]
	public class PlayAnimationEvent : CinemaActorAction
	{
		/// <summary>
		/// The animation clip to use.
		/// If the wrap mode is clamp forever or loop, this is disregarded.
		/// </summary>
		public AnimationClip animationClip;
		
		/// <summary>
		/// The wrap mode.
		/// Clamp Forever and Loop make the action be abitrary in length.
		/// </summary>
		public WrapMode wrapMode = WrapMode.Default;
		
		/// <summary>
		/// Update this instance.
		/// If the wrap mode is not loop or clamp forever,
		/// the duration is limited to the length of the animation.
		/// </summary>
		public void Update()
		{
			if (wrapMode != WrapMode.Loop && wrapMode != WrapMode.ClampForever)
			{
				// Any wrap mode other than Loop and ClampForever caps the action at the clip
				// length: a 5 s action over a 2 s clip becomes 2 s.
				if(animationClip && Duration > animationClip.length )
				{
					Duration = animationClip.length;
				}
			}
		}
		
		/// <summary>
		/// Trigger the animation to play.
		/// </summary>
		/// <param name='Actor'>
		/// The actor upon which to play the animation.
		/// </param>
		public override void Trigger(GameObject Actor)
		{
         	// Grab the animation, ensure it exists.
			Animation anim = Actor.GetComponent<Animation>();
			if (!animationClip || !anim)
			{
				return;
			}
			
			anim.wrapMode = wrapMode;
		}
		
		public override void UpdateTime(GameObject Actor, float runningTime, float deltaTime)
		{
			// Grab the animation, ensure it exists.
			Animation anim = Actor.GetComponent<Animation>();
			if (!anim || animationClip == null)
			{
				return;
			}
			
			// If this is the first time anything has been sampled, then ensure the animation is there as a state.
			if (anim[animationClip.name] == null)
			{
				anim.AddClip(animationClip, animationClip.name);
			}
			
			// If this is the first sampled frame, then play the animation in sampling mode.
			AnimationState animState = anim[animationClip.name];
			// Play is called only when the clip is not already playing, so sampling every frame
			// does not restart it.
			if (!anim.IsPlaying(animationClip.name))
			{
				anim.wrapMode = wrapMode;
				anim.Play(animationClip.name);
			}
			
			// Sample the animations at the correct time.
			animState.time = runningTime;
			// The state is enabled only around Sample, so the pose follows the cutscene time
			// rather than the animation's own clock.
			animState.enabled = true;
			anim.Sample();
			animState.enabled = false;
		}

		public override void End(GameObject Actor)
		{
			Animation anim = Actor.GetComponent<Animation>();
			if (anim)
			{
            	// Stops every clip on the component, not only this one.
            	anim.Stop();
			}
		}
	}
}
