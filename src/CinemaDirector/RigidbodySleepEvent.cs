/*
 * Cutscene event that forces the actor's Rigidbody to sleep when fired and wakes it in Reverse, so
 * playing backwards restores simulation; a null actor or a missing Rigidbody is skipped.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem( "Physics", "Sleep", CutsceneItemGenre.ActorItem )]
    public class RigidbodySleepEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {

            if (actor != null )
            {
                Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
                if (rigidbody != null)
                {
                    // A sleeping body is woken again by collisions or added forces.
                    rigidbody.Sleep();
                }
            }
        }

        public override void Reverse(GameObject actor)
        {
            if (actor != null)
            {
                Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
                if (rigidbody != null)
                {
                    rigidbody.WakeUp();
                }
            }
        }
    }
}
