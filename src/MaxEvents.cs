/// <summary>
/// Groups event names as compile-time string constants under a nested AppLovin class, so callers
/// can write MaxEvents.AppLovin.UserCompletedLevel instead of the literal "level".
/// </summary>
public static class MaxEvents
{
    public class AppLovin
    {
        public const string UserLoggedIn = "login";
        public const string UserCreatedAccount = "registration";
        public const string UserCompletedTutorial = "tutorial";
        public const string UserCompletedLevel = "level";
        public const string UserCompletedAchievement = "achievement";
        public const string UserSpentVirtualCurrency = "vcpurchase";
        public const string UserCompletedInAppPurchase = "iap";
        public const string UserSentInvitation = "invite";
        public const string UserSharedLink = "share";
    }
}
