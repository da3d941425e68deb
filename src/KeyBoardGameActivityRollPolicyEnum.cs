using UnityEngine;

/// <summary>
/// Board game roll policy keys: res is zero, random is one.
/// </summary>
public enum KeyBoardGameActivityRollPolicyEnum
{
    res,   
    random,   
}
