/*
 * Level end bonus keys: Reward is zero, Cutscene is one.
 */
using UnityEngine;

public enum KeyLevelEndBonusEnum
{
    Reward,   
    Cutscene,   
}
