/// <summary>
/// Where an interstitial ad is shown.
/// </summary>
public enum AdsPosition
{
    LevelFailed,
    LevelWin,
}
