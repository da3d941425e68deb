/*
 * Calls PlayWaterTreeAnim on the current SpringTreeMapController when triggered and ignores the
 * actor. Nothing happens if no controller is current.
 */
using UnityEngine;
using CinemaDirector;

[CutsceneItem("Spine/SpringActivity", "Spring Tree Grow Up Anim", CutsceneItemGenre.ActorItem)]
public class SpringPlayTreeGrowUpAnimEvent : CinemaActorEvent
{
	public bool loop = false;
	public float startTime = 0;
	
	public override void Trigger(GameObject actor)
	{
		if(null == SpringTreeMapController.Current)
		{
			return;
		}
		SpringTreeMapController.Current.PlayWaterTreeAnim();
	}
}
