/// <summary>
/// Base hard level config keys: level 0, hardLevelType 1, set explicitly.
/// </summary>
public enum KeyHardLevelConfEnum
{
    level = 0,   
    hardLevelType = 1,
}
