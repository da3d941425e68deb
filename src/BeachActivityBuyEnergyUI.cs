/// <summary>
/// Box offering more shovels (energy) for the beach event.
/// </summary>
public class BeachActivityBuyEnergyUI : PopupPanel
{
}
