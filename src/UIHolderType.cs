/// <summary>
/// The layers of the UI under UIManager, bottom to top: the scene's HUD, popup boxes, info
/// (prompts, connecting), and effects that fly over everything.
/// </summary>
public enum UIHolderType
{
    HUD,
    Box,
    Info,
    Effect,
}
