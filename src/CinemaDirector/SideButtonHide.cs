/*
 * Actor event that, when fired, calls DestroyEntry on the MapButtonEntry component of the actor;
 * an actor without that component is left unchanged.
 */
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Removes a side button entry.
	/// </summary>
	[CutsceneItem("uGUI", "HideSideButton", CutsceneItemGenre.ActorItem)]
	public class SideButtonHide : CinemaActorEvent
	{
		public override void Trigger( GameObject actor )
		{
			MapButtonEntry button = actor.GetComponent<MapButtonEntry>();
			if( button != null )
			{
				button.DestroyEntry();
			}
		}
	}
}
