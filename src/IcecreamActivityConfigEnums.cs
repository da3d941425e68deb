/*
 * Three enums: icecream config file names, interstitial-ad tracking actions, and ad failure
 * reasons, where None is zero.
 */
using UnityEngine;

public enum IcecreamActivityConfigEnumsFileEnum
{
    IcecreamStaticConf,   
    IcecreamRewardConf,   
}

public enum InterstitialAdsTrackAction
{
    ConditionSatisified,
    BeginPlay,
    ConditionSatififiedButNotPlay,
    PlayOver,
    ClickToStore,
}

public enum InterstitialAdsFailedReason
{
    None,
    NetworkNotReachable,
    NotReady,
}
