/// <summary>
/// What a player did towards another, as the social tracking events record it.
/// </summary>
public enum SocialAction
{
    Send,
}
