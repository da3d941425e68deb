/// <summary>
/// How the ice-cream truck panel opened: by itself (Close period) or otherwise (tracking, as an int).
/// </summary>
public enum TrackFoodTruckPanelOpenType
{
    Close,
    Other,
}
