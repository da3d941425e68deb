// Stands in for AppLovin MAX's Android bridge (MaxSdkAndroid): no ad network is reachable, so a
// rewarded ad never loads (its load ends in the load-failed event) unless a test's own call marks
// one loaded (MaxSdkTestAds.LoadRewarded); showing an ad that is not loaded ends in the
// failed-to-display event. Whether the consent dialog applies is the setting GAME_CONSENT_APPLIES.
using System.Collections.Generic;

public class MaxSdkAndroid : MaxSdkBase
{
    // The network's "no fill" error code.
    const int NoFill = 204;

    internal static readonly HashSet<string> ReadyRewarded = new HashSet<string>();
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
        return ReadyRewarded.Contains(adUnitIdentifier);
    }

    public static void LoadRewardedAd(string adUnitIdentifier)
    {
        if (ReadyRewarded.Contains(adUnitIdentifier))
        {
            MaxSdkCallbacks.RewardedAdLoaded(adUnitIdentifier);
        }
        else
        {
            MaxSdkCallbacks.RewardedAdLoadFailed(adUnitIdentifier, NoFill);
        }
    }

    public static void ShowRewardedAd(string adUnitIdentifier)
    {
        if (ReadyRewarded.Remove(adUnitIdentifier))
        {
            MaxSdkCallbacks.RewardedAdShown(adUnitIdentifier, new Reward { Label = "reward", Amount = 1 });
        }
        else
        {
            MaxSdkCallbacks.RewardedAdFailedToDisplay(adUnitIdentifier, NoFill);
        }
    }
}

// What only a test may do: have an ad network fill a rewarded ad unit.
internal static class MaxSdkTestAds
{
    internal static void LoadRewarded(string adUnitIdentifier)
    {
        MaxSdkAndroid.ReadyRewarded.Add(adUnitIdentifier);
    }
}
