/*
 * Toy car team awards config has one key, awards, valued zero.
 */
using UnityEngine;

public enum KeyToyCarActivityTeamAwardsEnum
{
    awards,   
}
