/// <summary>
/// Six key enums for the animal ball activity: level, NPC data, rank award, score, static and user
/// category config. Members count up from zero in declaration order, so inserting one shifts every
/// later value; in the score enum, for example, grade is 0 and icon is 8.
/// </summary>
public enum KeyAnimalBallLevelConfEnum
{
    level,   
    ballCount,   
    ballScore,   
    completeScore,   
}

public enum KeyAnimalBallNpcDataConfEnum
{
    npcCategory,   
    count,   
    refreshMin,   
    refreshMax,   
    oneLevelScoreMin,   
    oneLevelScoreMax,
    refreshTime,
}

public enum KeyAnimalBallRankAwardConfEnum
{
    rank,   
    awards,   
}

public enum KeyAnimalBallScoreConfEnum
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

public enum KeyAnimalBallStaticConfEnum
{
    maxLv,   
    beginLv,   
    streakMax,   
    addScore,   
    addNpcCategory,   
    perBallScore,   
    operateCount,
    beginCutscenePath_House,
    beginCutscenePath_IsLand,
    beginCutscenePath_Downtown,
}
    
    public enum KeyAnimalBallUserCategoryConfEnum
{
    playerCategory,   
    DailyPassCount,   
    NPCGroups,   
}
