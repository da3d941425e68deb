/// <summary>
/// What the player did with the board-game main panel (tracking, as an int).
/// </summary>
public enum BoardGameActivityPanelAction
{
    Show,
    Start,
    Close,
}
