using UnityEngine;

/// <summary>
/// Charactor skin keys charactorId, skinIndex, active, unactive, valued zero to three.
/// </summary>
public enum KeyCharactorSkinConfigEnum
{
    charactorId,   
    skinIndex,   
    active,   
    unactive,   
}
