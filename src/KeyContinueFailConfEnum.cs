/*
 * Key enums for continue-fail stop config in three parallel sets, the unsuffixed one plus variants
 * 1 and 2, each covering drop-bomb, method, paired and type config.
 */
using UnityEngine;

public enum KeyContinueFailStopDropBombConfigEnum
{
    Value,   
}

public enum KeyContinueFailStopDropBombConfig1Enum
{
    Value,   
}

public enum KeyContinueFailStopDropBombConfig2Enum
{
    Value,   
}

/// <summary>
/// Method keys run from ContinueFailCount at 0 to EnableContinueFailType at 4; variants 1 and 2
/// repeat the same order, so each name has the same value in all three.
/// </summary>
public enum KeyContinueFailStopMethodConfigEnum
{
    ContinueFailCount,   
    CheckRound,   
    LevelCompeletePercentage,   
    LayerCountPercentage,   
    EnableContinueFailType,   
}

public enum KeyContinueFailStopMethodConfig1Enum
{
    ContinueFailCount,   
    CheckRound,   
    LevelCompeletePercentage,   
    LayerCountPercentage,   
    EnableContinueFailType,   
}

public enum KeyContinueFailStopMethodConfig2Enum
{
    ContinueFailCount,   
    CheckRound,   
    LevelCompeletePercentage,   
    LayerCountPercentage,   
    EnableContinueFailType,   
}

public enum KeyContinueFailStopPairedConfigEnum
{
    Value,   
}

public enum KeyContinueFailStopPairedConfig1Enum
{
    Value,   
}

public enum KeyContinueFailStopPairedConfig2Enum
{
    Value,   
}

public enum KeyContinueFailStopTypeConfigEnum
{
    EnableBeginStep,   
}

public enum KeyContinueFailStopTypeConfig1Enum
{
    EnableBeginStep,   
}

public enum KeyContinueFailStopTypeConfig2Enum
{
    EnableBeginStep,   
}
