using UnityEngine;

/// <summary>
/// Board game common config has one key, val, valued zero.
/// </summary>
public enum KeyBoardGameActivityCommonEnum
{
    val,   
}
