/*
 * Event that forces the map mail button shown or hidden according to show, and does nothing
 * without the button.
 */
using UnityEngine;

public class ProjectHopUIMailBoxEntryAnimEvent : ProjectBaseEvent {

	public bool show;
	public override void Execute()
	{
		//show mail box entry
		if(MapUIMailButton.Instance != null){
			if(show)
				MapUIMailButton.Instance.ForceShow();
			else
				MapUIMailButton.Instance.ForceHide();
		}
	}
}
