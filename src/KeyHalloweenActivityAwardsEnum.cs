/*
 * Halloween activity awards config has one key, awards, valued zero.
 */
using UnityEngine;

public enum KeyHalloweenActivityAwardsEnum
{
    awards,   
}
