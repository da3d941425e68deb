/*
 * Balloon base awards A config has one key, awards, valued zero.
 */
using UnityEngine;

public enum KeyBalloonActivityBaseAwardsAEnum
{
    awards,   
}
