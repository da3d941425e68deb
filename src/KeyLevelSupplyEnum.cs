/*
 * Level supply keys: LevelId is zero, ProgressIconId is one.
 */
using UnityEngine;

public enum KeyLevelSupplyEnum
{
    LevelId,   
    ProgressIconId,   
}
