/*
 * Defines cutscene events that each pass their serialized fields to one Animator call when
 * triggered: matching a body part to a target object's pose, setting IK goal positions and
 * rotations and their weights, and setting the avatar target. Every Trigger fetches the actor's
 * Animator and returns early if there is none. None of these events overrides Reverse.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Animator", "Match Target", CutsceneItemGenre.MecanimItem)]
	public class MatchTargetEvent : CinemaActorEvent
	{
		public GameObject target;
		public AvatarTarget avatarTarget;
		
		public float startTime;
		public float targetTime;
		
		public override void Trigger(GameObject actor)
		{
			Animator anim = actor.GetComponent<Animator>();
			if(anim == null) { return; }
			// The mask gives position full weight on all three axes (Vector3.one) and rotation a
			// weight of 0, so only the target position is matched and the rotation passed below
			// has no effect.
			MatchTargetWeightMask targetMask = new MatchTargetWeightMask(Vector3.one, 0);
			// startTime and targetTime are normalized times within the current animation state,
			// marking where matching begins and where the body part should reach the target.
			anim.MatchTarget(target.transform.position,target.transform.rotation,avatarTarget, 
			                 targetMask, startTime, targetTime);
		}
	}
	
	[CutsceneItem("Animator", "Set IK Position", CutsceneItemGenre.ActorItem)]
	public class SetIKPositionAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public Vector3 GoalPosition;
		
		public override void Trigger(GameObject actor)
		{
			Animator anim = actor.GetComponent<Animator>();
			if(anim == null) { return; }
			anim.SetIKPosition(Goal, GoalPosition);
		}
	}
	
	[CutsceneItem("Animator", "Set IK Position Weight", CutsceneItemGenre.ActorItem)]
	public class SetIKPositionWeightAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public float Value;
		
		public override void Trigger(GameObject actor)
		{
			Animator anim = actor.GetComponent<Animator>();
			if(anim == null) { return; }
			// Value is a 0 to 1 weight: 0 keeps the animated pose for this goal, and 1 moves the
			// goal fully to its IK position.
			anim.SetIKPositionWeight(Goal, Value);
		}
	}
	
	[CutsceneItem("Animator", "Set IK Rotation", CutsceneItemGenre.ActorItem)]
	public class SetIKRotationAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public Quaternion GoalRotation;
		
		public override void Trigger(GameObject actor)
		{
			Animator anim = actor.GetComponent<Animator>();
			if(anim == null) { return; }
			anim.SetIKRotation(Goal, GoalRotation);
		}
	}
	
	[CutsceneItem("Animator", "Set IK Rotation Weight", CutsceneItemGenre.ActorItem)]
	public class SetIKRotationWeightAnimatorEvent : CinemaActorEvent
	{
		public AvatarIKGoal Goal;
		public float Value;
		
		public override void Trigger(GameObject actor)
		{
			Animator anim = actor.GetComponent<Animator>();
			if(anim == null) { return; }
			anim.SetIKRotationWeight(Goal, Value);
		}
	}
	
	[CutsceneItem("Animator", "Set Target", CutsceneItemGenre.ActorItem)]
	public class SetTargetAnimatorEvent : CinemaActorEvent
	{
		public AvatarTarget TargetIndex;
		public float TargetNormalizedTime;
		
		public override void Trigger(GameObject actor)
		{
			Animator anim = actor.GetComponent<Animator>();
			if(anim == null) { return; }
			anim.SetTarget(TargetIndex, TargetNormalizedTime);
		}
	}

}
