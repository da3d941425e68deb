/// <summary>
/// State of the bird login entry's assets: ready, still downloading, or failed.
/// </summary>
public enum BirdEntryAssetState
{
    COMPLETEDREADY,
    DOWNLOADING,
    PUCHASEFAIL,
}
