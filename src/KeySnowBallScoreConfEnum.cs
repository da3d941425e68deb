/// <summary>
/// Snow ball score keys, grade through icon, numbered zero to eight.
/// </summary>
public enum KeySnowBallScoreConfEnum
{
    grade,   
    needScore,   
    awardType,   
    completeRewards,   
    awards,   
    completeTaskSkins,   
    completeTaskIcon,   
    skins,   
    icon, 
}
