/*
 * Actor event that, when fired with the serialized boxType set to Email, calls ForceShow on the
 * MapUIMailButton singleton so the mail side button appears.
 */
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Shows a side button.
	/// </summary>
	[CutsceneItem("uGUI", "ShowSideButton", CutsceneItemGenre.ActorItem)]
	public class SideButtonShow : CinemaActorEvent
	{
		
		public enum BoxType
		{
			Email =0,
			DailyBonus = 1,
			Download = 2
		}
		
		public BoxType boxType = BoxType.Email;
		
		public override void Trigger( GameObject actor )
		{
			if(boxType == BoxType.Email)
			{
				MapUIMailButton.Instance.ForceShow();
			}
			else if(boxType == BoxType.DailyBonus)
			{
			}
			else if(boxType == BoxType.Download)
			{
			}
		}
		
	}
}
