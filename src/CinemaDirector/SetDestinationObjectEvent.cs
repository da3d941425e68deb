/*
 * Cutscene action that sends the actor's NavMeshAgent toward this item's position at the given
 * speed when it starts, and clears the agent's path when it ends or is stopped.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CinemaDirector
{
    [CutsceneItem( "Navigation", "Set Destination Object", CutsceneItemGenre.ActorItem)]
    public class SetDestinationObjectEvent : CinemaActorAction
    {
        /// <summary>
        /// Assigned to the agent at Trigger; left at 0, the agent gets a path but does not move.
        /// </summary>
        public float speed = 0;
        public override void Trigger(GameObject actor)
        {
            if(actor != null)
            {
                NavMeshAgent agent = actor.GetComponent<NavMeshAgent>();
                agent.speed = speed;
                // transform is this item's own Transform, read once, so moving the item later does
                // not retarget the agent.
                agent.SetDestination(transform.position);
            }
        }

        public override void UpdateTime(GameObject actor, float time, float deltaTime)
        {
            SetTime(actor, time, deltaTime);
        }

        public override void End(GameObject actor)
        {
            NavMeshAgent agent = actor.GetComponent<NavMeshAgent>();
            agent.ResetPath();
        }

        public override void Stop(GameObject actor)
        {
            End(actor);
        }

        public override void ReverseTrigger(GameObject Actor)
        {
            
        }

        public override void ReverseEnd(GameObject Actor)
        {

        }

        /// <summary>
        /// Empty: the agent moves on its own, so the timeline position is not used.
        /// </summary>
        public override void SetTime(GameObject actor, float time, float deltaTime)
        {

        }

        public override void SetDefaults()
        {
            duration = 3f;
        }

    }
}
