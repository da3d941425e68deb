/*
 * Pauses the actor's AudioSource when triggered. A null actor, or one without an AudioSource, is
 * ignored, and no source is added.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Audio Source", "Pause Audio", CutsceneItemGenre.ActorItem)]
	public class PauseAudioEvent : CinemaActorEvent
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
				audioSource.Pause();
			}
		}
	}
}
