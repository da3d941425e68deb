/*
 * Balloon rank award keys: rank is zero, awards is one.
 */
using UnityEngine;

public enum KeyBalloonActivityRankAwardsEnum
{
    rank,   
    awards,   
}
