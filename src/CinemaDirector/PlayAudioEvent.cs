using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Play an audio clip.
	/// </summary>
	[CutsceneItem("Audio Source", "Play Audio", CutsceneItemGenre.ActorItem)]
	public class PlayAudioEvent : CinemaActorAction
	{
		/// <summary>
		/// The audioClip to play.
		/// </summary>
		public AudioClip audioClip;
		
		/// <summary>
		/// Whether the clip should loop forever.
		/// </summary>
		public bool loop = false;
		
		/// <summary>
		/// Set by Pause and read by Resume, so playback restarts only if the source was playing
		/// when paused.
		/// </summary>
		private bool wasPlaying = false;
		
		/// <summary>
		/// Update this instance.
		/// If the clip does not loop, the duration is the length of the clip; otherwise it is infinite.
		/// </summary>
		public void Update()
		{
			if ( !loop && audioClip)
			{
				Duration = audioClip.length;
			}
			else
			{
				// A missing clip also lands here, so an action with no clip has no fixed length.
				Duration = -1; // infinite
			}
		}
		
		/// <summary>
		/// Trigger the audio to play.
		/// </summary>
		/// <param name='Actor'>
		/// The actor on which to play the audio.
		/// </param>
		public override void Trigger(GameObject Actor)
		{
			AudioSource audioSource = Actor.GetComponent<AudioSource>();
			if (!audioSource)
			{
				// playOnAwake is turned off so the added source does not start on its own.
				audioSource = Actor.AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
			}
			
			if ( audioSource.clip != audioClip )
			{
				audioSource.clip = audioClip;
			}
			
			// Trigger always starts from the beginning of the clip; UpdateTime uses the offset
			// into the event instead.
			audioSource.time = 0f;
			audioSource.loop = loop;
			audioSource.Play();
		}
		
		/// <summary>
		/// Update this AudioSource based on the given time.
		/// </summary>
		/// <param name="Actor">The GameObject being modified.</param>
		/// <param name="runningTime">The running time of the cutscene.</param>
		/// <param name="deltaTime">The offset into the event.</param>
		public override void UpdateTime(GameObject Actor, float runningTime, float deltaTime)
		{
			AudioSource audioSource = Actor.GetComponent<AudioSource>();
			if (!audioSource)
			{
				audioSource = Actor.AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
			}
			
			if ( audioSource.clip != audioClip )
			{
				audioSource.clip = audioClip;
			}
			
			if ( audioSource.isPlaying )
			{
				// It's already playing; so don't do anything.
				return;
			}
			
			// deltaTime is the offset into the event, so scrubbing 3 s past the fire time starts
			// the clip at 3 s.
			audioSource.time = deltaTime;
			audioSource.Play();
		}
		
		public override void Resume(GameObject Actor)
		{
			AudioSource audioSource = Actor.GetComponent<AudioSource>();
			if(!audioSource)
			{
				return;
			}
			// Position comes from the cutscene time so sound lines up after a pause: running time
			// 7 with fire time 5 gives 2 s.
			audioSource.time = Cutscene.RunningTime - Firetime;
			if(wasPlaying)
			{
				audioSource.Play();
			}
		}
		
		/// <summary>
		/// Pause this instance.
		/// </summary>
		/// <param name='Actor'>
		/// The GameObject being paused.
		/// </param>
		public override void Pause(GameObject Actor)
		{
			AudioSource audioSource = Actor.GetComponent<AudioSource>();
			wasPlaying = false;
			if(audioSource && audioSource.isPlaying)
			{
				wasPlaying = true;
			}
			if(audioSource)
			{
				audioSource.Pause();
			}
		}

		public override void End(GameObject Actor)
		{
			AudioSource audioSource = Actor.GetComponent<AudioSource>();
			if (audioSource)
			{
				audioSource.Stop();
			}
		}
	}
}
