/*
 * Sets how quitting works in a level played under the balloon daily event: the confirm prompt
 * appears only when an award can still be earned and the quit is a normal or failed-game quit.
 */
using UnityEngine;

public class LevelBalloonActivityController : LevelActivityControllerGeneric<BalloonActivityController>
{
	public override ActivityType activityType { get { return ActivityType.DailyEvent_Balloon_A; } }

	public override bool CanShowQuitConfirmBox(LevelQuitSource source)
	{
		if (this.CanGetAward())
		{
			if (source == LevelQuitSource.Normal
			    || source == LevelQuitSource.GameFailedQuit)
			{
				return true;
			}
		}

		return false;
	}

	public override void ShowQuitConfirm(LevelQuitSource source)
	{
		var popupPanelMgr = PopupPanelManager.Current;
		if (popupPanelMgr != null)
		{
			popupPanelMgr.ShowBalloomPromptAddFive();
		}
	}
}
