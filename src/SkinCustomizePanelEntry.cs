/// <summary>
/// What opened the skin panel: a skin got from a reward (OrderAction) or an object of the
/// time-limited decor activity.
/// </summary>
public enum SkinCustomizePanelEntry
{
    OrderAction,
    TimeLimitedDecorActivity,
}
