/*
 * Event that shows the close-up matching the inspector-set id.
 */
using UnityEngine;

public class ProjectCloseUpShowEvent : ProjectBaseEvent {

	public string id;
	public override void Execute()
	{
		Closeup.Current.ShowById(id);
	}
}
