/// <summary>
/// What opened the skin panel: a tap on an object's marker in the map's edit mode (Editer), a
/// skin got from a reward (OrderAction) or an object of the time-limited decor activity.
/// </summary>
public enum SkinCustomizePanelEntry
{
    Editer,
    OrderAction,
    TimeLimitedDecorActivity,
}
