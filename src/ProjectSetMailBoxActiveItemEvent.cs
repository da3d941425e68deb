/*
 * Event that sets the mail manager's active item to the one with this id.
 */
using UnityEngine;

public class ProjectSetMailBoxActiveItemEvent : ProjectBaseEvent
{
    public string id;
    public override void Execute()
    {
        MailManager.current.SetActiveItem(id);
    }
}
