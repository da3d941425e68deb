/// <summary>
/// Hard level common keys with explicit values: hardLevelType 0, coinRewardRate 1.
/// </summary>
public enum KeyHardLevelCommonConfEnum
{
    hardLevelType = 0,   
    coinRewardRate = 1,
}
