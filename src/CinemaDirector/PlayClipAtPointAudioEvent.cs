using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// Plays an AudioClip on a new AudioSource at the given location.
		/// The AudioSource will be destroyed after the clip has finished playing.
		/// </summary>
		[CutsceneItem("Audio Source", "Play Clip At Point", CutsceneItemGenre.GlobalItem)]
		public class PlayClipAtPointAudioEvent : CinemaGlobalEvent
		{
				public AudioClip Clip;
				public Vector3 Position;
				public float VolumeScale = 1.0f;
		
				public PlayClipAtPointAudioEvent ()
				{
			
				}
		
				public override void Trigger ()
				{
						// Unity creates a temporary AudioSource at Position and removes it when
						// the clip ends; a VolumeScale of 1 means full volume.
						AudioSource.PlayClipAtPoint (Clip, Position, VolumeScale);
				}
		}
}
