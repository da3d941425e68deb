/*
 * Icecream reward keys: levelCount is zero, rewards is one.
 */
using UnityEngine;

public enum KeyIcecreamRewardConfEnum
{
    levelCount,   
    rewards,   
}
