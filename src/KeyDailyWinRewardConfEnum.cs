/*
 * Daily win reward keys: needCount is zero, awards is one.
 */
using UnityEngine;

public enum KeyDailyWinRewardConfEnum
{
    needCount,   
    awards,   
}
