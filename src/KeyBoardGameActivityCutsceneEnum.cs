using UnityEngine;

/// <summary>
/// Board game cutscene keys order, type, map, task, valued zero to three.
/// </summary>
public enum KeyBoardGameActivityCutsceneEnum
{
    order,   
    type,   
    map,   
    task,   
}
