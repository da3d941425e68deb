/*
 * Cutscene event that, when fired, adds the configured Force to the actor's Rigidbody once using
 * ForceMode, which defaults to an impulse; a null actor or an actor without a Rigidbody is
 * ignored.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Physics", "Apply Force", CutsceneItemGenre.ActorItem )]
    public class ApplyForceEvent : CinemaActorEvent
    {
        public Vector3 Force = Vector3.forward;
        public ForceMode ForceMode = ForceMode.Impulse;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
                if (rigidbody != null)
                {
                    rigidbody.AddForce(Force, ForceMode);
                }
            }   
        }
    }
}
