// Stands in for AppLovin MAX's Android bridge (MaxSdkAndroid): no ad network is reachable, so a
// rewarded ad never loads (its load ends in the load-failed event); showing one ends in the
// failed-to-display event. Whether the consent dialog applies is the setting GAME_CONSENT_APPLIES.
public class MaxSdkAndroid : MaxSdkBase
{
    // The network's "no fill" error code.
    const int NoFill = 204;

    internal static bool HasUserConsent;
    internal static string UserId;
    internal static string SdkKey;
    internal static bool Initialized;

    public static void SetSdkKey(string sdkKey)
    {
        SdkKey = sdkKey;
    }

    public static void SetUserId(string userId)
    {
        UserId = userId;
    }

    public static void SetHasUserConsent(bool hasUserConsent)
    {
        HasUserConsent = hasUserConsent;
    }

    public static void InitializeSdk()
    {
        Initialized = true;
        // Whether the consent dialog applies to this player is the setting GAME_CONSENT_APPLIES (1 or true: it
        // applies; unset or anything else: it does not).
        string applies = System.Environment.GetEnvironmentVariable("GAME_CONSENT_APPLIES");
        bool on = applies == "1" || string.Equals(applies, "true", System.StringComparison.OrdinalIgnoreCase);
        MaxSdkCallbacks.SdkInitialized(new SdkConfiguration { ConsentDialogState = on ? ConsentDialogState.Applies : ConsentDialogState.DoesNotApply });
    }

    public static bool IsRewardedAdReady(string adUnitIdentifier)
    {
        return false;
    }

    public static void LoadRewardedAd(string adUnitIdentifier)
    {
        MaxSdkCallbacks.RewardedAdLoadFailed(adUnitIdentifier, NoFill);
    }

    public static void ShowRewardedAd(string adUnitIdentifier)
    {
        MaxSdkCallbacks.RewardedAdFailedToDisplay(adUnitIdentifier, NoFill);
    }
}
