/// <summary>
/// Outcome of watering a spring tree (SpringTreeController.WaterTree).
/// </summary>
public enum WaterTreeResult
{
    Success,
    Fail,
    WaterNotEnough,
    TreeNotExist,
    TreeAlreadyLuxuriant,
    TreeAlreadyGotReward,
    TreeExpired,
}
