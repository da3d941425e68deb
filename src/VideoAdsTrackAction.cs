/// <summary>
/// What happened to a video ad entry (tracking).
/// </summary>
public enum VideoAdsTrackAction
{
    ClaimReward,
    ClickAccept,
    ClickEntry,
    BeginPlay,
    HideEntry,
    PlayComplete,
    PlayFailed,
    ShowEntry,
    ClickAddFiveEntry,
}
