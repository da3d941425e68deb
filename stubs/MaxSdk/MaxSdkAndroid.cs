// Stands in for AppLovin MAX's Android bridge (MaxSdkAndroid): no ad network is reachable, so a
// rewarded ad asked for loads at once as a blank ad (the loaded event; ready until it is shown), and
// showing it raises what the SDK raises for an ad watched to its end: displayed, received-reward,
// hidden. Whether the consent dialog applies is the setting GAME_CONSENT_APPLIES.
using System.Collections.Generic;

public class MaxSdkAndroid : MaxSdkBase
{
    // The network's "no fill" error code.
    const int NoFill = 204;

    internal static bool HasUserConsent;
    internal static string UserId;
    internal static string SdkKey;
    internal static bool Initialized;
    // The ad units whose blank rewarded ad is loaded and not yet shown.
    internal static readonly HashSet<string> LoadedRewarded = new HashSet<string>();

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
        LoadedRewarded.Clear();
        // Whether the consent dialog applies to this player is the setting GAME_CONSENT_APPLIES (1 or true: it
        // applies; unset or anything else: it does not).
        string applies = System.Environment.GetEnvironmentVariable("GAME_CONSENT_APPLIES");
        bool on = applies == "1" || string.Equals(applies, "true", System.StringComparison.OrdinalIgnoreCase);
        MaxSdkCallbacks.SdkInitialized(new SdkConfiguration { ConsentDialogState = on ? ConsentDialogState.Applies : ConsentDialogState.DoesNotApply });
    }

    public static bool IsRewardedAdReady(string adUnitIdentifier)
    {
        return LoadedRewarded.Contains(adUnitIdentifier);
    }

    public static void LoadRewardedAd(string adUnitIdentifier)
    {
        LoadedRewarded.Add(adUnitIdentifier);
        MaxSdkCallbacks.RewardedAdLoaded(adUnitIdentifier);
    }

    public static void ShowRewardedAd(string adUnitIdentifier)
    {
        if (!LoadedRewarded.Remove(adUnitIdentifier))
        {
            MaxSdkCallbacks.RewardedAdFailedToDisplay(adUnitIdentifier, NoFill);
            return;
        }
        MaxSdkCallbacks.RewardedAdDisplayed(adUnitIdentifier);
        MaxSdkCallbacks.RewardedAdReceivedReward(adUnitIdentifier, new Reward());
        MaxSdkCallbacks.RewardedAdHidden(adUnitIdentifier);
    }
}
