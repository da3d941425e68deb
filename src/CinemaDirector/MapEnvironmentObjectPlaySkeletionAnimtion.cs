/*
 * Cutscene actor event that, when triggered, plays the animation named by animName through the
 * actor's MapEnviromentObject component, and does nothing if the actor lacks that component.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;

namespace CinemaDirector
{
    [CutsceneItem("MapEnvironmentObject", "Play SkeletonAnimation", CutsceneItemGenre.ActorItem)]
    public class MapEnvironmentObjectPlaySkeletionAnimtion : CinemaActorEvent
    {
        /// <summary>
        /// Passed as is to PlaySkeletonAnim; not checked for null or empty here.
        /// </summary>
        public string				animName;

        public MapEnvironmentObjectPlaySkeletionAnimtion()
        {
			
        }

    	public override void Trigger (GameObject actor)
    	{
			MapEnviromentObject me = actor.GetComponent<MapEnviromentObject>();
			if (me != null) {
				me.PlaySkeletonAnim (animName);
			}
    	}
    }
}
