/// <summary>
/// Snow ball NPC data keys, npcCategory through refreshTime, numbered zero to six.
/// </summary>
public enum KeySnowBallNpcDataConfEnum
{
    npcCategory,   
    count,   
    refreshMin,   
    refreshMax,   
    oneLevelScoreMin,   
    oneLevelScoreMax,
    refreshTime,
}
