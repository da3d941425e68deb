/*
 * Calls PlayAddOneWaterAnim on the current SpringTreeMapController when triggered, whatever the
 * actor. With no current controller it returns without effect.
 */
using UnityEngine;
using CinemaDirector;

[CutsceneItem("Spine/SpringActivity", "Spring Play Water Progress Anim", CutsceneItemGenre.ActorItem)]
public class SpringPlayWaterProgressAnimEvent : CinemaActorEvent
{
	public override void Trigger(GameObject actor)
	{
		if(null == SpringTreeMapController.Current)
		{
			return;
		}
		SpringTreeMapController.Current.PlayAddOneWaterAnim();
	}
}
