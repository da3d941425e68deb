/// <summary>
/// Intro box shown when the beach event opens: OK goes on to the event's main box.
/// </summary>
public class BeachActivityIntroUI : PopupPanel
{
    public void OnOkClicked()
    {
        PopupPanelManager.Current.HideBeachActivityIntroUI(this);
        PopupPanelManager.Current.ShowBeachActivityMainUI();
    }

    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityIntroUI(this);
    }
}
