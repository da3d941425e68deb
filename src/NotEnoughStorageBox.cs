/// <summary>
/// Popup that, when the base escape check allows it, closes itself through the popup manager and
/// reports the escape as handled.
/// </summary>
public class NotEnoughStorageBox : PopupPanel
{
	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		OnClose();
		return true;
	}

	public void OnClose()
	{
		PopupPanelManager.Current.HideNotEnoughStorageBox(this);
	}
}
