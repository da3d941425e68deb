// Stands in for two of Cinema Director's actor items that the map's cutscenes hold:
// CrossFadeAnimatorEvent (cross-fades the actor's Animator to a state) and CameraMoveToTarget (moves
// the actor, a camera, to a target over the action's duration).
using UnityEngine;

namespace CinemaDirector
{
    public class CrossFadeAnimatorEvent : CinemaActorEvent
    {
        public string AnimationStateName = string.Empty;
        public float TransitionDuration;
        public int Layer = -1;

        public override void Trigger(GameObject actor)
        {
            Animator animator = actor == null ? null : actor.GetComponent<Animator>();
            if (animator != null)
            {
                animator.CrossFade(AnimationStateName, TransitionDuration, Layer);
            }
        }
    }

    public class CameraMoveToTarget : CinemaActorAction
    {
        public Transform target;

        private Vector3 m_Start;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                m_Start = actor.transform.position;
            }
        }

        public override void UpdateTime(GameObject actor, float time, float deltaTime)
        {
            if (actor == null || target == null)
            {
                return;
            }
            float t = Duration <= 0 ? 1f : Mathf.Clamp01(time / Duration);
            actor.transform.position = Vector3.Lerp(m_Start, target.position, t);
        }

        public override void End(GameObject actor)
        {
            UpdateTime(actor, Duration, 0f);
        }
    }
}
