using UnityEngine;

/// <summary>
/// Charactor model path keys: SkinIndex is zero, Path is one.
/// </summary>
public enum KeyCharactorModelPathConfigEnum
{
    SkinIndex,   
    Path,   
}
