/*
 * Cutscene event that, when fired, adds the configured Torque to the actor's Rigidbody once using
 * ForceMode, which defaults to an impulse about the forward axis; a null actor or a missing
 * Rigidbody has no effect.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem( "Physics", "Apply Torque", CutsceneItemGenre.ActorItem )]
    public class ApplyTorqueEvent : CinemaActorEvent
    {
        public Vector3 Torque = Vector3.forward;
        public ForceMode ForceMode = ForceMode.Impulse;

        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
                if (rigidbody != null)
                {
                    rigidbody.AddTorque(Torque, ForceMode);
                }
            }
        }
    }
}
