/// <summary>
/// Whom the map shows on a visit: a Facebook friend, the default friend, a random player the
/// server picked, one made up on this device, or not known yet.
/// </summary>
public enum VisitFriendType
{
    Unkown,
    FacebookFriend,
    DefaultFriend,
    ServerRandom,
    LocalRandom,
}
