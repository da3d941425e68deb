// Stands in for AppLovin MAX's MaxSdkCallbacks: the SDK's events, raised by the MaxSdkAndroid
// stand-in.
using System;

public static class MaxSdkCallbacks
{
    public static event Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;

    public static event Action<string> OnRewardedAdLoadedEvent;
    public static event Action<string, int> OnRewardedAdLoadFailedEvent;
    public static event Action<string> OnRewardedAdDisplayedEvent;
    public static event Action<string, int> OnRewardedAdFailedToDisplayEvent;
    public static event Action<string, MaxSdkBase.Reward> OnRewardedAdReceivedRewardEvent;
    public static event Action<string> OnRewardedAdHiddenEvent;
    public static event Action<string> OnRewardedAdClickedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, int> OnInterstitialLoadFailedEvent;
    public static event Action<string, int> OnInterstitialAdFailedToDisplayEvent;
    public static event Action<string> OnInterstitialHiddenEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDisplayedEvent;

    internal static void SdkInitialized(MaxSdkBase.SdkConfiguration configuration)
    {
        if (OnSdkInitializedEvent != null)
        {
            OnSdkInitializedEvent(configuration);
        }
    }

    internal static void RewardedAdFailedToDisplay(string adUnitId, int errorCode)
    {
        if (OnRewardedAdFailedToDisplayEvent != null)
        {
            OnRewardedAdFailedToDisplayEvent(adUnitId, errorCode);
        }
    }
    internal static void RewardedAdLoaded(string adUnitId)
    {
        if (OnRewardedAdLoadedEvent != null)
        {
            OnRewardedAdLoadedEvent(adUnitId);
        }
    }

    internal static void RewardedAdDisplayed(string adUnitId)
    {
        if (OnRewardedAdDisplayedEvent != null)
        {
            OnRewardedAdDisplayedEvent(adUnitId);
        }
    }

    internal static void RewardedAdReceivedReward(string adUnitId, MaxSdkBase.Reward reward)
    {
        if (OnRewardedAdReceivedRewardEvent != null)
        {
            OnRewardedAdReceivedRewardEvent(adUnitId, reward);
        }
    }

    internal static void RewardedAdHidden(string adUnitId)
    {
        if (OnRewardedAdHiddenEvent != null)
        {
            OnRewardedAdHiddenEvent(adUnitId);
        }
    }
}
