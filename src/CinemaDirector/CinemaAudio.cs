using System;
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Plays an AudioClip
	/// </summary>
	[CutsceneItem("Audio", "Play Audio", typeof(AudioClip), CutsceneItemGenre.AudioClipItem)]
	public class CinemaAudio : TimelineActionFixed
	{
		// 오디오가 강제로 일시 정지 됬는지 체크 활성화 되면 일시 정지 해제시 다시 플레이 시켜줌
		private bool wasPlaying = false;
		
		
		/// <summary>
		/// Trigger the PlayAudioEvent
		/// </summary>
		public void Trigger()
		{
			// 재생은 UpdateTime에서 처리함
		}
		
		/// <summary>
		/// End the event.
		/// </summary>
		public void End()
		{
			this.Stop();
		}
		
		/// <summary>
		/// UpdateTime called every tick when the Cutscene is playing.
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="deltaTime">Delta time.</param>
		public void UpdateTime(float time, float deltaTime)
		{
			// Every method looks up the first AudioSource on this object and returns silently if
			// there is none or it has no clip.
			AudioSource source = this.gameObject.GetComponent<AudioSource>();
			
			if(source != null && source.clip != null)
			{
				// Unmuted on every tick, so a source muted elsewhere becomes audible again while
				// this item plays.
				source.mute = false;
				
				// 현재 타임라인에서 지나간 시간을 인자로 받아옴. 0과 오디오 길이 사이 안에서 그 값을 계산하여 이넘이 가지고 있는 오디오 시작 시간을 더함. 예를 들어 10초짜리 오디오가 4초에서 시작되고 4초짜리 Action Bar의 아웃타임이 4초다 이 계산식에 따르면 6초 시작. 4초 뺀 2초 +  4초 더한 6초 시작 됨. 이렇게 시작 시, 이미 재생된 길이가 4초니 남은건 6초..
				time = Mathf.Clamp(time, 0f, source.clip.length) + InTime;
				
				// 오디오 가락이 모두 되었는 지 체크
				if( source.clip.length - time > 0.0001f )
				{
					// 배속 할 수 있도록 강제로 시간 변경 해줌...
					if (this.Cutscene.State == Cutscene.CutsceneState.Scrubbing)
					{
						source.time = time;
					}
					
					// The source is restarted only when it is not playing, so normal playback is
					// not moved to a new position each frame.
					if (!source.isPlaying)
					{
						// 오디오 주인을 다시 오디오가 가지고 있는 시간 부터 재생 시켜줌..... 이건 억지일지도 모름..
						source.time = time;
						source.Play();
					}
				}
			}
		}
		
		/// <summary>
		/// Resume this instance.
		/// </summary>
		public void Resume()
		{
			AudioSource source = this.gameObject.GetComponent<AudioSource>();
			if(source != null)
			{
				if (this.wasPlaying)
				{
					source.Play();
				}
			}
		}
		
		/// <summary>
		/// Pause this instance.
		/// </summary>
		public void Pause()
		{
			AudioSource source = this.gameObject.GetComponent<AudioSource>();
			if(source != null)
			{
				// Reset first so that pausing a source that is already silent does not make Resume
				// start it.
				wasPlaying = false;
				if(source.isPlaying)
				{
					wasPlaying = true;
				}
				source.Pause();
			}
		}
		
		/// <summary>
		/// Stop this instance.
		/// </summary>
		public override void Stop()
		{
			AudioSource source = this.gameObject.GetComponent<AudioSource>();
			if(source)
			{
				source.Stop();
			}
		}
		
		/// <summary>
		/// SetTime called when the timeline display is scrubbed.
		/// SetTime is also called before Trigger when the event is fired.
		/// </summary>
		/// <param name="audioTime">Audio time.</param>
		public void SetTime(float audioTime)
		{
			AudioSource source = this.gameObject.GetComponent<AudioSource>();
			
			if(source != null && source.clip != null)
			{
				// Unlike UpdateTime, InTime is not added here, so audioTime is used directly as a
				// position in the clip.
				audioTime = Mathf.Clamp(audioTime, 0f, source.clip.length);
				
				// 오디오가 다 되었는지 체크
				if(source.clip.length - audioTime > 0.0001f)
				{
					source.time = audioTime;
				}
			}
		}
		
		/// <summary>
		/// Sets the defaults.
		/// </summary>
		/// <param name="PairedItem">Paired item.</param>
		public override void SetDefaults(UnityEngine.Object PairedItem)
		{
			AudioClip pairedClip = PairedItem as AudioClip;
			
			if(pairedClip!=null)
			{
				// 이 넘이 있는 오브젝트에 오디오 소스 추가함
				AudioSource source = this.gameObject.AddComponent<AudioSource>();
				source.clip = pairedClip;
				
				// By default the item spans the whole clip, e.g. a 10 s clip gives Duration,
				// OutTime and ItemLength of 10 with InTime 0.
				Firetime 	= 0f;
				Duration 	= pairedClip.length;
				InTime		= 0f;
				OutTime		= pairedClip.length;
				ItemLength	= pairedClip.length;
				
				// 시작과 동시에 오디오 플레이 안되게 설정..
				source.playOnAwake = false;
				
			}
		}
	}
}
