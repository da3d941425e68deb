/*
 * Plays a named Spine animation on the tree skeleton held by the current SpringTreeMapController
 * and ignores the actor passed in. It returns early if there is no current controller or no
 * skeleton.
 */
using UnityEngine;
using Spine.Unity;
using QuabeRex.Utils;

namespace CinemaDirector
{
	[CutsceneItem("Spine/SpringActivity", "Spring Tree Play Anim", CutsceneItemGenre.ActorItem)]
	public class SpringPlayTreeSpineAnimEvent : CinemaActorEvent
	{
		public string animName;
		public bool loop = false;
		public float startTime = 0f;
		
		public override void Trigger(GameObject actor)
		{
			if(null == SpringTreeMapController.Current)
			{
				return;
			}
			SkeletonAnimation spineAnim = SpringTreeMapController.Current.GetTreeSpine();
			if(null == spineAnim)
			{
				return;
			}
			// 关闭自动播放
			spineAnim.CloseAutoCheck();
			// 播放动作
			spineAnim.gameObject.ShowSpineAnim(animName, loop,startTime);
		}
	}

}
