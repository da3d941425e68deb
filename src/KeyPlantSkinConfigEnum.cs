/// <summary>
/// Plant skin config has one key, OldSkinKey, valued zero.
/// </summary>
public enum KeyPlantSkinConfigEnum
{
    OldSkinKey,   
}
