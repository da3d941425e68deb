using UnityEngine;

/// <summary>
/// Board game random grid keys, weight through skin, valued zero to four.
/// </summary>
public enum KeyBoardGameActivityRandomGridEnum
{
    weight,   
    move,   
    cutscene,   
    award,   
    skin,   
}
