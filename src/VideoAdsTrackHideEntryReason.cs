/// <summary>
/// Why a video ad entry is hidden (tracking).
/// </summary>
public enum VideoAdsTrackHideEntryReason
{
    None,
    NotReady,
    AdsNotOpen,
    AdsNotOpenServer,
    GDPRBlock,
    IsLowMemoryDevice,
    NetworkNotReachable,
    LevelNotEnough,
    Closed,
    HasPaid,
    InstallDayLimit,
    GlobalCountEnough,
    CountEnough,
    Countdown,
    ResNotReady,
    AllTaskComplete,
    TaskAnimationBlock,
    AddFiveNotFirstTime,
    AddFiveFailTimesNotEnough,
    AddFiveTimeLimitOneFail,
    NoEnergyStartBox,
    FailTimeNotEnough,
    CountEnoughPerLevel,
    BranchLevel,
    AddFiveTurnplateHide,
}
