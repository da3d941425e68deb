/*
 * Level video tutorial keys, LevelId through DescriptionKey, numbered zero to four.
 */
using UnityEngine;

public enum KeyLevelVideoTutorialEnum
{
    LevelId,   
    ObstacleVideoPath,   
    MainUnlockLevel,   
    ForceShowTime,   
    DescriptionKey,   
}
