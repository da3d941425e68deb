/// <summary>
/// State of the bird login entry's assets: ready, still downloading, or failed. Int values, as
/// BirdLoginController.GetAssetState returns them.
/// </summary>
public static class BirdEntryAssetState
{
    public const int COMPLETEDREADY = 0;
    public const int DOWNLOADING = 1;
    public const int PUCHASEFAIL = 2;
}
