/// <summary>
/// Box offering more shovels (energy) for the beach event: shown when a level is to start with none left.
/// </summary>
public class BeachActivityBuyEnergyUI : PopupPanel
{
    public void ClosePanel()
    {
        PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(this);
    }
}
