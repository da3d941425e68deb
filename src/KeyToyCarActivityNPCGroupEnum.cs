/*
 * Toy car NPC group keys, minDailyPass through refreshSpeed, numbered zero to four.
 */
using UnityEngine;

public enum KeyToyCarActivityNPCGroupEnum
{
    minDailyPass,   
    maxDailyPass,   
    minPillowCountPerMission,   
    maxPillowCountPerMission,   
    refreshSpeed,   
}
