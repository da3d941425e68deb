/*
 * Juicer reward keys: juiceCount is zero, rewards is one.
 */
using UnityEngine;

public enum KeyJuicerRewardConfEnum
{
    juiceCount,   
    rewards,   
}
