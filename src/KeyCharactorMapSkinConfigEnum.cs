/// <summary>
/// Charactor map skin keys: MapType is zero, SkinIndex is one.
/// </summary>
public enum KeyCharactorMapSkinConfigEnum
{
    MapType,   
    SkinIndex,   
}
