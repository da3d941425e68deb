/// <summary>
/// What happened to the ice-cream truck panel (tracking).
/// </summary>
public enum TrackFoodTruckPanelActionType
{
    Show,
    Hide,
    Play,
}
