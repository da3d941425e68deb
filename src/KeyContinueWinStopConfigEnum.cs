/*
 * Key enums for continue-win stop config in three parallel sets, the unsuffixed one plus variants
 * 1 and 2, for activity, type and unpaired config.
 */
using UnityEngine;

/// <summary>
/// Activity keys run from ActivityType at 0 to EnableContinueWinType at 5, identical in all three
/// variants, so any edit must be made to each in step.
/// </summary>
public enum KeyContinueWinStopActivitiyConfigEnum
{
    ActivityType,   
    ContinueWinCount,   
    CheckRound,   
    LevelCompeletePercentage,   
    LayerCountPercentage,   
    EnableContinueWinType,   
}

public enum KeyContinueWinStopActivitiyConfig1Enum
{
    ActivityType,   
    ContinueWinCount,   
    CheckRound,   
    LevelCompeletePercentage,   
    LayerCountPercentage,   
    EnableContinueWinType,   
}

public enum KeyContinueWinStopActivitiyConfig2Enum
{
    ActivityType,   
    ContinueWinCount,   
    CheckRound,   
    LevelCompeletePercentage,   
    LayerCountPercentage,   
    EnableContinueWinType,   
}

public enum KeyContinueWinStopTypeConfigEnum
{
    EnableBeginStep,   
}

public enum KeyContinueWinStopTypeConfig1Enum
{
    EnableBeginStep,   
}

public enum KeyContinueWinStopTypeConfig2Enum
{
    EnableBeginStep,   
}

public enum KeyContinueWinStopUnpairedConfigEnum
{
    Value,   
}

public enum KeyContinueWinStopUnpairedConfig1Enum
{
    Value,   
}

public enum KeyContinueWinStopUnpairedConfig2Enum
{
    Value,   
}
