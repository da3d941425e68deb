/*
 * Plays Clip once through the actor's existing AudioSource, scaled by VolumeScale, on top of
 * whatever that source is already playing. Actors without an AudioSource are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Audio Source", "Play One Shot", CutsceneItemGenre.ActorItem)]
	public class PlayOneShotAudioEvent : CinemaActorEvent
	{
		public AudioClip Clip;
		public float VolumeScale = 1f;
		
		public override void Trigger(GameObject actor)
		{
			if (actor != null)
			{
				AudioSource audioSource = actor.GetComponent<AudioSource>();
				if(!audioSource)
				{
					return;
				}
				audioSource.PlayOneShot(Clip, VolumeScale);
			}
		}
	}
}
