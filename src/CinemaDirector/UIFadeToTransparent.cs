/// <summary>
/// Name: UIFadeToTransparent
///
/// Tween all Image, Text, Outline and Shadow components found in this UI element and all of its children to transparent
/// </summary>
using UnityEngine;
using UnityEngine.UI;
using CinemaDirector;
using CinemaDirector.Helpers;

namespace CinemaDirector
{
	/// <summary>
	/// Actor action that fades UI graphics under the actor from alpha 1 to 0 over Duration and then
	/// deactivates the actor; Trigger gathers the components once, then SetTime recomputes alpha
	/// from elapsed time.
	/// </summary>
	[CutsceneItem("uGUI", "Fade To Transparent", CutsceneItemGenre.ActorItem)]
	public class UIFadeToTransparent : CinemaActorAction, IRevertable
	{
		/// <summary>
		/// Read and written through EditorRevertMode and RuntimeRevertMode for IRevertable; the
		/// editor default is Revert, the runtime default is Finalize.
		/// </summary>
		[SerializeField]
		private RevertMode editorRevertMode = RevertMode.Revert;	
		[SerializeField]
		private RevertMode runtimeRevertMode = RevertMode.Finalize;
		
		
		
		/// <summary>
		/// Filled only by Trigger, so SetTime before any Trigger changes just the actor's active
		/// state. Outline derives from Shadow, so outlines also appear in _shadows and receive the
		/// same alpha twice.
		/// </summary>
		private Image[] _images;
		private Text[] _texts;
		private Outline[] _outLines;
		private Shadow[] _shadows;
				
		
		public RevertMode EditorRevertMode
		{
			get { return editorRevertMode; }
			set { editorRevertMode = value; }
		}
		
		public RevertMode RuntimeRevertMode
		{
			get { return runtimeRevertMode; }
			set { runtimeRevertMode = value; }
		}		
		
		/// <summary>
		/// Builds the snapshot through TransparentUtil for every actor returned by GetActors.
		/// </summary>
		public RevertInfo[] CacheState()
		{
			return TransparentUtil.GetReverts(this, GetActors());
		}
		
		/// <summary>
		/// Activating first matters because GetComponentsInChildren skips inactive objects by
		/// default, and a deactivated actor from an earlier End would otherwise yield nothing.
		/// </summary>
		public override void Trigger(GameObject actor)
		{
			if(actor!=null)
			{
				actor.SetActive(true);
				_images = actor.GetComponentsInChildren<Image>();
				_texts = actor.GetComponentsInChildren<Text>();
				_shadows = actor.GetComponentsInChildren<Shadow>();
				_outLines = actor.GetComponentsInChildren<Outline>();
				
				SetTransparent(1f);
			}
		}
		
		/// <summary>
		/// Only the alpha channel changes; RGB is kept. Destroyed components compare equal to null
		/// in Unity and are skipped.
		/// </summary>
		private void SetTransparent(float alpha)
		{
			if(_images!=null)
			{
				for(int i=0;i<_images.Length;i++)
				{
					if(_images[i]!=null)
					{
						_images[i].color = new Color(_images[i].color.r,_images[i].color.g,_images[i].color.b,alpha);
					}
				}
			}
			
			if(_texts!=null)
			{
				for(int i=0;i<_texts.Length;i++)
				{
					if(_texts[i]!=null)
					{
						_texts[i].color = new Color(_texts[i].color.r,_texts[i].color.g,_texts[i].color.b,alpha);
					}
				}
			}
			
			
			if(_outLines!=null)
			{
				for(int i=0;i<_outLines.Length;i++)
				{
					if(_outLines[i]!=null)
					{
						_outLines[i].effectColor = new Color(_outLines[i].effectColor.r,_outLines[i].effectColor.g,_outLines[i].effectColor.b,alpha);
					}
				}
			}
			
			
			if(_shadows!=null)
			{
				for(int i=0;i<_shadows.Length;i++)
				{
					if(_shadows[i]!=null)
					{
						_shadows[i].effectColor = new Color(_shadows[i].effectColor.r,_shadows[i].effectColor.g,_shadows[i].effectColor.b,alpha);
					}
				}
			}
		}
		
		
		public override void UpdateTime(GameObject actor, float time, float deltaTime)
		{
			SetTime(actor, time, deltaTime);
		}
		
		/// <summary>
		/// Leaves the actor inactive at alpha 0 whatever point the fade reached; a later Trigger
		/// reactivates it.
		/// </summary>
		public override void End(GameObject actor)
		{
			if(actor!=null)
			{
				actor.SetActive(false);
				SetTransparent(0f);
			}
		}
		
		public override void Stop(GameObject actor)
		{
			End(actor);
		}
		
		public override void ReverseTrigger(GameObject Actor)
		{
			
		}
		
		/// <summary>
		/// Entering the item backwards from its end re-collects the components and restores full
		/// opacity before the reverse fade.
		/// </summary>
		public override void ReverseEnd(GameObject Actor)
		{
			Trigger(Actor);
		}
		
		/// <summary>
		/// Works only in play mode. Before the item the actor is shown opaque, inside it alpha is 1
		/// - time/Duration, after it the actor is hidden at alpha 0; with Duration 0.3 and time
		/// 0.075 alpha is 0.75. A Duration of 0 never enters the middle branch, so there is no
		/// division by zero.
		/// </summary>
		public override void SetTime(GameObject actor, float time, float deltaTime)
		{
			if(actor!=null)
			{
				
				if(Application.isPlaying)
				{
					if(time<0f)
					{
						actor.SetActive(true);
						SetTransparent(1f);
					}
					else if(time>=0f && time<Duration)
					{
						actor.SetActive(true);
						SetTransparent(1f-time/Duration);
					}
					else
					{
						actor.SetActive(false);
						SetTransparent(0f);
					}
				}
			}
		}
		
		/// <summary>
		/// New items fade over 0.3 seconds.
		/// </summary>
		public override void SetDefaults()
		{
			this.duration = 0.3f;
		}
	}
}
