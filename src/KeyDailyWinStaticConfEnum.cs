/*
 * Daily win static keys: LevelWinGet is zero, MaxLevelCount is one.
 */
using UnityEngine;

public enum KeyDailyWinStaticConfEnum
{
    LevelWinGet,   
    MaxLevelCount,   
}
