/// <summary>
/// Which entry showed a video ad (tracking).
/// </summary>
public enum VideoAdsTrackSource
{
    AddFiveTernplate,
    BuildingSpeedUp,
    AddFive,
    LevelWin,
    EnergyBox,
    LevelStartPanel,
    Task,
    TaskReward,
}
