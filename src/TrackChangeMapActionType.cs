/// <summary>
/// What moved the player to another map or scene (tracking).
/// </summary>
public enum TrackChangeMapActionType
{
    Invalid,
    FreshScene,
    LevelEditor,
    Login,
    Level,
    MapChange,
}
