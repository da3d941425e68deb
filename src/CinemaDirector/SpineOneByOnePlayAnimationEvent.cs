/*
 * Cutscene event that calls PlayAnim on every SpineAnimOneByOne component found on the actor or
 * its active descendants; it has no Reverse override.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("Spine", "SpineOneByone Play", CutsceneItemGenre.ActorItem)]
    public class SpineOneByOnePlayAnimationEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject _actor)
        {
            var spines = _actor.GetComponentsInChildren<SpineAnimOneByOne>();
            for (int i = 0; i < spines.Length; i++)
            {
                spines[i].PlayAnim();
            }
        }
    }
}
