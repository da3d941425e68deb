/*
 * Toy car personal award keys: score is zero, awards is one.
 */
using UnityEngine;

public enum KeyToyCarActivityPersonalAwardsEnum
{
    score,   
    awards,   
}
