/*
 * Cutscene event that reparents every GameObject in Children under the actor when fired; nothing
 * happens if the actor or the array is null, and Reverse is empty, so playing backwards keeps the
 * new parenting.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem( "Transform", "Attach Children", CutsceneItemGenre.ActorItem )]
    public class AttachChildrenEvent : CinemaActorEvent
    {
        public GameObject[] Children;

        public override void Trigger(GameObject actor)
        {
            if( actor != null && Children != null )
            {
                for( int i = 0; i < Children.Length; i++ )
                {
                    GameObject child = Children[i];
                    // Assigning parent this way keeps each child's world position.
                    child.transform.parent = actor.transform;
                }
            }
        }

        public override void Reverse(GameObject actor)
        {

        }
    }
}
