/// <summary>
/// Where an activity's entry button stands.
/// </summary>
public enum ActivityEntryType
{
    Normal,
    LevelStart,
    Map,
    Promotion,
}
