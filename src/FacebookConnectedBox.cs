/*
 * Confirms a Facebook connection; the close button, the OK button and the back key all just hide
 * the box.
 */
using UnityEngine;

public class FacebookConnectedBox : PopupPanel
{
	public void OnClose()
	{
		PopupPanelManager.Current.HideFacebookConnectedBox(this);
	}

	public void OnOk()
	{
		PopupPanelManager.Current.HideFacebookConnectedBox(this);
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;

		OnClose();

		return true;
	}
}
