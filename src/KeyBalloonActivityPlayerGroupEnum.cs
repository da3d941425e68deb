/*
 * Balloon player group keys: DailyPassCount is zero, NPCGroups is one.
 */
using UnityEngine;

public enum KeyBalloonActivityPlayerGroupEnum
{
    DailyPassCount,   
    NPCGroups,   
}
