/*
 * Cutscene event that picks a Spine animation from the current user's task progress, then, like
 * the plain play event, calls CloseAutoCheck on each SkeletonAnimation under the actor and
 * ShowSpineAnim with that choice.
 */
using UnityEngine;
using CinemaDirector;
using Spine.Unity;
using QuabeRex.Utils;

namespace CinemaDirector
{
    [CutsceneItem("Spine", "SkeletonAnimation Play Anim If Task", CutsceneItemGenre.ActorItem)]
    public class SkeletonAnimationPlayAnimationIfTaskEvent : CinemaActorEvent
    {
        public bool loop;
        public float startTime = 0;
        public string animNameDefault;
        public string taskId1;
        public string animNameIfFinished1;
        public string taskId2;
        public string animNameIfFinished2;
        public override void Trigger(GameObject actor)
        {
            var user = GameManager.Instance.User;

            string newAnimName = animNameDefault;
            var taskInfo1 = user.GetTaskInfo(taskId1);
            if (taskInfo1 != null && taskInfo1.Status == TaskStatus.Finish)
            {
                newAnimName = animNameIfFinished1;
            }

            // Checked after the first task, so when both tasks are Finish, animNameIfFinished2
            // wins; with only taskId1 finished, animNameIfFinished1 is used.
            var taskInfo2 = user.GetTaskInfo(taskId2);
            if (taskInfo2 != null && taskInfo2.Status == TaskStatus.Finish)
            {
                newAnimName = animNameIfFinished2;
            }

            // A null or empty choice skips the whole step, including when a finished task's name
            // field is empty even though animNameDefault is set.
            if (!string.IsNullOrEmpty(newAnimName))
            {
                var spines = actor.GetComponentsInChildren<SkeletonAnimation>();
                for (int i = 0; i < spines.Length; i++)
                {
                    spines[i].CloseAutoCheck();
                }
                actor.ShowSpineAnim(newAnimName, loop, startTime);
            }
        }
    }
}
