/// <summary>
/// Config tables of the board-game event.
/// </summary>
public enum BoardGameActivityConfEnumsFileEnum
{
    BoardGameActivityCommon,
    BoardGameActivityGrid,
    BoardGameActivityRandomGrid,
    BoardGameActivityCutscene,
    BoardGameActivityRollPolicy,
    BoardGameActivityRollRandom,
}
