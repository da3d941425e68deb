/*
 * Event that closes the mail box UI if one is open.
 */
using UnityEngine;

public class ProjectCloseMailBoxEvent : ProjectBaseEvent 
{
	public override void Execute()
	{
        if (MailBoxUI.current != null)
        {
            MailBoxUI.current.OnClose();
        }
	}
}
