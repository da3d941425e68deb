using UnityEngine;

/// <summary>
/// Character info keys, CharacterId through TaskID, numbered zero to six.
/// </summary>
public enum KeyCharacterInfoEnum
{
    CharacterId,   
    Name,   
    FullName,   
    Relationship,   
    Biography,   
    ScreenIndex,   
    TaskID,   
}
