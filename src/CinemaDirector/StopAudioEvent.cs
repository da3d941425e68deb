/*
 * Stops the actor's AudioSource when triggered; unlike a pause, this resets the playback position.
 * Actors lacking an AudioSource are skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Audio Source", "Stop Audio", CutsceneItemGenre.ActorItem)]
	public class StopAudioEvent : CinemaActorEvent
	{
		public override void Trigger(GameObject actor)
		{
			if (actor != null)
			{
				AudioSource audioSource = actor.GetComponent<AudioSource>();
				if(!audioSource)
				{
					return;
				}
				audioSource.Stop();
			}
		}
	}
}
