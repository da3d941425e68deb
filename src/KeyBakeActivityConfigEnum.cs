/*
 * Key enums for bake activity awards, cake groups, group weights, and a common config holding only
 * v0.
 */
using UnityEngine;

public enum KeyBakeActivityAwardsEnum
{
    group,   
    awards,   
}

public enum KeyBakeActivityCakeGroupEnum
{
    group,   
    cakeCount,   
    lastPieceUnluckLevel,   
}

public enum KeyBakeActivityCakeGroupWeightEnum
{
    level,   
    weights,   
}

public enum KeyBakeActivityCommonConfEnum
{
    v0,   
}
