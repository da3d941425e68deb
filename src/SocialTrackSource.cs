/// <summary>
/// Where a gift to a friend was sent from (tracking).
/// </summary>
public enum SocialTrackSource
{
    SocialPanel,
}
