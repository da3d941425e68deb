using UnityEngine;

/// <summary>
/// Board game grid keys: type is zero, award is one.
/// </summary>
public enum KeyBoardGameActivityGridEnum
{
    type,   
    award,   
}
