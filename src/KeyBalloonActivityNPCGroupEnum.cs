/*
 * Fourteen key names for balloon NPC group config, mostly min and max pairs, numbered zero to
 * thirteen; reordering changes every later value.
 */
using UnityEngine;

public enum KeyBalloonActivityNPCGroupEnum
{
    minDailyPass,   
    maxDailyPass,   
    minBombCountPerMission,   
    maxBombCountPerMission,   
    npcCount,   
    comboJudgeBombCount,   
    minComboBombPer,   
    maxComboBombPer,   
    minStartBombs,   
    maxStartBombs,   
    refreshTime,   
    refreshTimeGap,   
    minRefreshTimeDuration,   
    maxRefreshTimeDuration,   
}
