/*
 * Valentine bird reward keys: dayCount is zero, rewards is one.
 */
using UnityEngine;

public enum KeyValentineBirdRewardsConfEnum
{
    dayCount,   
    rewards,   
}
