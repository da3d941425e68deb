/// <summary>
/// Snow ball level keys level, snowCount, snowScore, completeScore, valued zero to three.
/// </summary>
public enum KeySnowBallLevelConfEnum
{
    level,   
    snowCount,   
    snowScore,   
    completeScore,   
}
