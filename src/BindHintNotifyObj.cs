/*
 * Forwards a call to the assigned HintNotify's ExecuteOverAction when one is set.
 */
using UnityEngine;

public class BindHintNotifyObj : MonoBehaviour
{
	public HintNotify notifyObj;
	
	public void ExecuteNotifyAction()
	{
		if(notifyObj != null)
		{
			notifyObj.ExecuteOverAction();
		}
	}
}
