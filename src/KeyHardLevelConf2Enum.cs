/// <summary>
/// Hard level config set 2 keys: level 0, hardLevelType 1, set explicitly.
/// </summary>
public enum KeyHardLevelConf2Enum
{
    level = 0,   
    hardLevelType = 1,
}
