/*
 * Lucky streak reward keys: streakCount is zero, rewards is one.
 */
using UnityEngine;

public enum KeyLuckyStreakRewardsConfEnum
{
    streakCount,   
    rewards,   
}
