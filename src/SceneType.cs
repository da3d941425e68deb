/// <summary>
/// The game's scenes; a value's name is the scene's name.
/// </summary>
public enum SceneType
{
    LauncherScene,
    LevelScene,
    MapScene,
    LevelEditorScene,
    LoadingScene,
}
