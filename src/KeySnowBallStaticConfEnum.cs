/// <summary>
/// Snow ball static keys, maxLv through beginCutscenePath, numbered zero to seven.
/// </summary>
public enum KeySnowBallStaticConfEnum
{
    maxLv,   
    beginLv,   
    streakMax,   
    addScore,   
    addNpcCategory,   
    perSnowScore,   
    operateCount,
    beginCutscenePath,
}
