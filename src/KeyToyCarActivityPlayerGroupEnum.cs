/*
 * Toy car player group keys: DailyMinPassCount is zero, NPCGroup1 to NPCGroup4 are one to four.
 */
using UnityEngine;

public enum KeyToyCarActivityPlayerGroupEnum
{
    DailyMinPassCount,   
    NPCGroup1,   
    NPCGroup2,   
    NPCGroup3,   
    NPCGroup4,   
}
