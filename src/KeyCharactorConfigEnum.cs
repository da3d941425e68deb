using UnityEngine;

/// <summary>
/// Charactor config keys for walks, numbered zero to three in order.
/// </summary>
public enum KeyCharactorConfigEnum
{
    defaultWalk,   
    walkStartTasks,   
    walkEndTasks,   
    walks,   
}
