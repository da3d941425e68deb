using System;
using UnityEngine;


namespace CinemaDirector
{
	/// <summary>
	/// Allows the actor to follow/duplicate the transformation or another target player.
	/// </summary>
	[CutsceneItem("Character", "Follow Object", CutsceneItemGenre.CharacterItem)]
	public class FollowObject : CinemaActorAction
	{
		/// <summary>
		/// The object to follow.
		/// </summary>
		public Transform positionTarget;
		public string positionPath;

		/// <summary>
		/// The object to lock onto.
		/// </summary>
		public Transform rotationTarget;
		public string rotationPath;
	
		private void Awake()
		{
			// A path that finds an object replaces the assigned target; otherwise the assigned
			// Transform stays.
			if (positionPath != null)
			{
				// GameObject.Find matches only active objects and runs once here, so objects
				// created later are not picked up.
				GameObject target = GameObject.Find(positionPath);
				if(target != null)
				{
					positionTarget = target.transform;
				}
			}
			if (rotationPath != null)
			{
				GameObject target = GameObject.Find(rotationPath);
				if(target != null)
				{
					rotationTarget = target.transform;
				}
			}
		}

		/// <summary>
		/// Trigger the event.
		/// </summary>
		/// <param name='Actor'>
		/// The actor on which we're triggering the event.
		/// </param>
		public override void Trigger(GameObject Actor)
		{
		}

        /// <summary>
        /// UpdateTime this instance.
        /// </summary>
        /// <param name="Actor">Actor to update.</param>
        /// <param name="runningTime"> is the total running time of the cutscene.</param>
        /// <param name="deltaTime"> is the offset into the event that we are at. If, for example, the firetime of the event was 5.0f, and the running time is 6.5f, this value is 1.5f.</param>
		public override void UpdateTime(GameObject Actor, float runningTime, float deltaTime)
		{
			if(positionTarget != null)
			{
				Actor.transform.position = positionTarget.position;
			}
			if(rotationTarget != null)
			{
				Actor.transform.eulerAngles = rotationTarget.eulerAngles;
			}
		}
		
		public override void SetTime(GameObject Actor, float time, float deltaTime)
		{
			base.SetTime(Actor,time,deltaTime);
			// Outside the action's span, from 0 up to Duration, the actor is left where it is.
			if (time >= 0 && time < Duration)
			{
				UpdateTime(Actor, time, deltaTime);
			}
		}
		
		public override void End(GameObject Actor)
		{
		}
	}
}
