/// <summary>The result of downloading an ad asset, as tracked.</summary>
public enum AD_INFO_STATUS
{
    GET_COMPLETE = 1,
    DOWNLOAD_FAILED = 2,
    WRITE_FAILED = 3,
}
