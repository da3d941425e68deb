/*
 * Daily bonus keys; Cutscene is 3 in the cycle enum but 2 in the fixed one.
 */
using UnityEngine;

public enum KeyDailyBonusCycleEnum
{
    DayIndex,   
    Reward,   
    Weight,   
    Cutscene,   
}

public enum KeyDailyBonusFixedEnum
{
    DayIndex,   
    Reward,   
    Cutscene,   
}
