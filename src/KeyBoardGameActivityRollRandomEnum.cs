using UnityEngine;

/// <summary>
/// Board game random roll keys weight, type, subType, valued zero to two.
/// </summary>
public enum KeyBoardGameActivityRollRandomEnum
{
    weight,   
    type,   
    subType,   
}
