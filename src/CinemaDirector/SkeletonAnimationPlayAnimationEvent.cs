/*
 * Cutscene event that calls CloseAutoCheck on every SkeletonAnimation on the actor or its active
 * descendants, then calls ShowSpineAnim on the actor with animName, loop and startTime.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using QuabeRex.Utils;

namespace CinemaDirector
{
    [CutsceneItem("Spine", "SkeletonAnimation Play Anim", CutsceneItemGenre.ActorItem)]
    public class SkeletonAnimationPlayAnimationEvent : CinemaActorEvent
    {
        public string animName;
        public bool loop;
        public float startTime = 0;

        public override void Trigger(GameObject actor)
        {

            var spines = actor.GetComponentsInChildren<SkeletonAnimation>();
            for (int i = 0; i < spines.Length; i++)
            {
                spines[i].CloseAutoCheck();
            }
            actor.ShowSpineAnim(animName, loop, startTime);
        }
    }
}
