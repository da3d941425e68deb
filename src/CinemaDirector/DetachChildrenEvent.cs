/*
 * Cutscene event that unparents all direct children of the actor when fired; its Reverse is empty,
 * so playing backwards does not reattach them.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem( "Transform", "Detach Children", CutsceneItemGenre.ActorItem )]
    public class DetachChildrenEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if( actor != null )
            {
                actor.transform.DetachChildren();
            }
        }

        public override void Reverse(GameObject actor)
        {

        }
    }
}
