/*
 * Cutscene event that wakes the actor's Rigidbody when fired and puts it to sleep in Reverse,
 * mirroring the sleep event; nothing happens when the actor has no Rigidbody.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem( "Physics", "Wake Up", CutsceneItemGenre.ActorItem  )]
    public class RigidbodyWakeUpEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
            if (rigidbody != null)
            {
                rigidbody.WakeUp();
            }
        }

        public override void Reverse(GameObject actor)
        {
            Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
            if (rigidbody != null)
            {
                rigidbody.Sleep();
            }
        }
    }
}
