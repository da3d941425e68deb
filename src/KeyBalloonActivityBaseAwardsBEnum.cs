/*
 * Balloon base awards B config has one key, awards, valued zero.
 */
using UnityEngine;

public enum KeyBalloonActivityBaseAwardsBEnum
{
    awards,   
}
