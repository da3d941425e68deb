/// <summary>
/// Snow ball user category keys playerCategory, DailyPassCount, NPCGroups, valued zero to two.
/// </summary>
public enum KeySnowBallUserCategoryConfEnum
{
    playerCategory,   
    DailyPassCount,   
    NPCGroups,   
}
