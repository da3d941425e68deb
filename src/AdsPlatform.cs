/// <summary>The ad network that played (or last played) an interstitial, as tracked with it.</summary>
public enum AdsPlatform
{
    None,
}
