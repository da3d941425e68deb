/*
 * Defines four cutscene events that act on the actor's MapCharactorObject component: changing its
 * movement speed, closing its bubble, and showing or closing a floating emoji. Each Trigger looks
 * that component up on the actor and does nothing if the actor lacks it. Only the speed event
 * overrides Reverse, where it restores the speed it saved on its last Trigger.
 */
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Make the actor change walk speed.
	/// </summary>
	[CutsceneItem("Character", "Change Speed", CutsceneItemGenre.CharacterItem)]
	public class ChangeSpeedEvent : CinemaActorEvent
	{
		public float speed;

		/// <summary>
		/// Holds the NavMeshAgent speed read just before the last Trigger, so that Reverse can put
		/// it back. It stays 0 if Reverse runs before any Trigger has found the component, and
		/// Reverse then passes 0 to SetSpeed.
		/// </summary>
		private float _recoverSpeed = 0f;
		/// <summary>
		/// Trigger this instance.
		/// </summary>
		/// <param name='actor'>
		/// The object (Actor) on which to perform this event.
		/// </param>
		public override void Trigger(GameObject actor)
		{
			MapCharactorObject iMoveObject = actor.GetComponent<MapCharactorObject>();
			if (iMoveObject != null)
			{
				// The old speed must be read before SetSpeed runs. For example, with an agent
				// speed of 3.5 and speed set to 6, Reverse later passes 3.5 back to SetSpeed.
				_recoverSpeed = iMoveObject.NavMeshAgent.speed;
				iMoveObject.SetSpeed(speed);
			}
		}
		
		public override void Reverse(GameObject actor)
		{
			MapCharactorObject iMoveObject = actor.GetComponent<MapCharactorObject>();
			if (iMoveObject != null)
			{
				iMoveObject.SetSpeed(_recoverSpeed);
			}
		}
	}

	[CutsceneItem("Character", "Close Bubble", CutsceneItemGenre.CharacterItem)]
	public class CloseBubbleEvent : CinemaActorEvent
	{
		public override void Trigger(GameObject actor)
		{
			MapCharactorObject iMoveObject = actor.GetComponent<MapCharactorObject>();
			if (iMoveObject != null)
			{
				iMoveObject.CloseBubbleAction();
			}
		}
	}
	
	[CutsceneItem("Character", "Floating Emoji Play", CutsceneItemGenre.CharacterItem)]
	public class FloatingEmojiEventPlay : CinemaActorEvent
	{
		[SerializeField]
		private bool neverStop = false;
		[SerializeField]
		private float delay;
		[SerializeField]
		private float showTime;
		[SerializeField]
		private FloatEmojiType emojiType;
		[SerializeField]
		private Vector2 offset = Vector2.zero;
		
		public override void Trigger(GameObject actor)
		{
			MapCharactorObject iMoveObject = actor.GetComponent<MapCharactorObject>();
			if (iMoveObject != null)
			{
				// neverStop replaces showTime with float.MaxValue, which makes the display time
				// effectively unbounded until the emoji is closed.
				iMoveObject.ShowFoatingEmoji(emojiType, neverStop ? float.MaxValue : showTime, offset, delay, true);
			}
		}
	}

	[CutsceneItem("Character", "Floating Emoji Stop", CutsceneItemGenre.CharacterItem)]
	public class FloatingEmojiEventStop : CinemaActorEvent
	{
		public override void Trigger(GameObject actor)
		{
			MapCharactorObject iMoveObject = actor.GetComponent<MapCharactorObject>();
			if (iMoveObject != null)
			{
				iMoveObject.CloseFloatingEmoji();
			}
		}
	}
}
