/*
 * Singleton MonoBehaviour wrapping the MaxSdkAndroid rewarded video flow, gated by GDPR consent, a
 * server switch and low-memory devices. Awake stores the instance, subscribes to GDPR events and
 * starts SDK initialisation. The init callback reports the consent state to GDPRManager, and
 * UpdateApproved then allows loading. ShowRewardedAds stores one callback, and the reward event
 * sets _rewardApproved; the close or failed-display events deliver that result after a short
 * pause. Update counts down a retry timer that reloads ads, and resets the counts in the user's
 * videoAdsModel once its reset time passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

public class HopVideoAds : MonoBehaviour
{
    public bool isLowMemoryDevice;

    /// <summary>
    /// Passed to ConnectingServerCanvas.Show when a rewarded ad starts.
    /// </summary>
    const float INPUT_RECOVER_TIME_REWARDED = 45f;
    const float INPUT_RECOVER_TIME_INTER = 10f;

    public const string ADUNIT_REWARDED = "YOUR_REWARDED_AD_UNIT_ID";
    public const string ADUNIT_INTERSTITIAL = "YOUR_INTERSTITIAL_AD_UNIT_ID";

    public const string PLACEMENT_EXTRA_TASKS = "EXTRA_TASKS";
    public const string PLACEMENT_SHORTEN_BUILD_TIME = "SHORTEN_BUILD_TIME";
    public const string PLACEMENT_P1_ADD_LIFE = "P1_ADD_LIFE";
    public const string PLACEMENT_EXTRA_MOVES = "EXTRA_MOVES";
    public const string PLACEMENT_DOUBLE_REWARDS = "DOUBLE_REWARDS";
    public const string PLACEMENT_START_BOX = "START_BOX";

    public bool blockAutoCache = false;

    AdsPosition _playingOrLastPosition;
    AdsPlatform _playingOrLastPlatform;

    public static HopVideoAds instance;

    /// <summary>
    /// Controls whether HIDDENREWARDED resumes background music; ShowRewardedAds sets it on each
    /// call.
    /// </summary>
    bool _autoResumeBg = true;

    /// <summary>
    /// Base retry delay in seconds. A failed load retries after 2 s, while load and show calls arm
    /// longer fallbacks of 30 s and 120 s.
    /// </summary>
    const float TRY_LOAD_REWARDED_WAITING_TIME_SECS = 2f;
    /// <summary>
    /// Countdown to the next rewarded load; a value at or below zero means no retry is pending, and
    /// the loaded event parks it at -1.
    /// </summary>
    float _tryLoadRewardedWaitingTimeSecsPassed;
    const float TRY_LOAD_INTER_WAITING_TIME_SECS = 5f;
    float _tryLoadInterWaitingTimeSecsPassed;

    public bool gdprApproved { get { return _gdprApproved; } }
    bool _gdprApproved;

    bool _videoIsLoading;
    /// <summary>
    /// Only one pending result callback is held, so a second ShowRewardedAds call replaces the
    /// first before it is answered.
    /// </summary>
    System.Action<bool> _callback;
    /// <summary>
    /// Set by the reward event, reset at each show, and handed to _callback when the ad closes.
    /// </summary>
    bool _rewardApproved;

    private float _startInitTimestamp;

    void Awake()
    {
        // The last instance to run Awake holds the static reference.
        instance = this;

        DontDestroyOnLoad(gameObject);
        isLowMemoryDevice = GameConfig.IsLowMemoryDevice();

        EventManager.RegisterEvent("GDPRManager_EVENT_USERTYPE_CHANGE", UpdateApproved);
        EventManager.RegisterEvent("GDPRManager_EVENT_CONSENT_STATUE_CHANGE", UpdateApproved);

        Initialize();
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent("GDPRManager_EVENT_USERTYPE_CHANGE", UpdateApproved);
        EventManager.UnregisterEvent("GDPRManager_EVENT_CONSENT_STATUE_CHANGE", UpdateApproved);
    }

    public void SetUID(string id)
    {
        MaxSdkAndroid.SetUserId(id);
    }

    public bool simulateAdsStuck = false;//模拟广告卡屏功能


    void Update()
    {
        // Nothing reloads or resets before consent is approved.
        if (!_gdprApproved)
            return;

        if (_tryLoadInterWaitingTimeSecsPassed > 0f)
        {
            _tryLoadInterWaitingTimeSecsPassed -= Time.unscaledDeltaTime;
            if (_tryLoadInterWaitingTimeSecsPassed <= 0f)
                LoadInterstitial();
        }

        // Low-memory devices skip rewarded retries and the counter reset below.
        if (isLowMemoryDevice)
            return;

        if (_tryLoadRewardedWaitingTimeSecsPassed > 0f)
        {
            _tryLoadRewardedWaitingTimeSecsPassed -= Time.unscaledDeltaTime;
            if (_tryLoadRewardedWaitingTimeSecsPassed <= 0f)
                LoadRewardedAd();
        }

        if (GameManager.Instance.User == null)
            return;

        VideoAdsModel videoAdsModel = GameManager.Instance.User.videoAdsModel;
        if (GameManager.Instance.User.videoAdsModel == null)
            return;

        if (videoAdsModel.config.isOpen)
        {
            // The timestamp is truncated to whole seconds and compared with nextResetTimeTotal.
            int nowTimeStamp = (int)Timmer.localTimeStamp;
            // Once a reset time is set, passing it resets both the time and the counts. If the
            // reset time lies more than coldDownTimeSecs ahead of now, only the time is
            // recomputed. For example, with a 3600 s cooldown and now at 1000, a reset time of
            // 5000 is recomputed while 4000 is left alone.
            if (videoAdsModel.nextResetTimeTotal > 0)
            {
                if (nowTimeStamp > videoAdsModel.nextResetTimeTotal)
                {
                    //到点正常重置
                    videoAdsModel.ResetTimeTotal();
                    videoAdsModel.ResetRemainCounts();
                }
                else if (videoAdsModel.nextResetTimeTotal > nowTimeStamp + VideoAdsConfModel.Current.coldDownTimeSecs)
                {
                    //到点了但是重置径过校正,修正为正确时间戳
                    videoAdsModel.ResetTimeTotal();
                }
            }
            else if (GameManager.Instance.User.CurrMaxLevel + 1 >= VideoAdsConfModel.Current.minUnlockLevelAll)
            {
                // With no reset time yet, the timer and counts start once the player's next level
                // (CurrMaxLevel + 1) reaches minUnlockLevelAll.
                videoAdsModel.ResetTimeTotal();
                videoAdsModel.ResetRemainCounts();
            }
        }
    }

    public bool rewardedServerOn
    {
        get { return _rewardedServerOn; }
        set
        {
            // Only a change has any effect, and switching on starts a load at once.
            if (_rewardedServerOn != value)
            {
                _rewardedServerOn = value;
                if (_rewardedServerOn)
                    LoadRewardedAd();
            }
        }
    }
    bool _rewardedServerOn;

    void Initialize()
    {
        MaxSdkCallbacks.OnSdkInitializedEvent += OnSdkInitializedEvent;
        
        MaxSdkCallbacks.OnRewardedAdLoadedEvent += OnRewardedAdLoadedEvent;
        MaxSdkCallbacks.OnRewardedAdHiddenEvent += OnRewardedAdDismissedEvent;
        MaxSdkCallbacks.OnRewardedAdLoadFailedEvent += OnRewardedAdLoadFailedEvent; 
        MaxSdkCallbacks.OnRewardedAdDisplayedEvent += OnRewardedAdDisplayedEvent;     
        MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent += RewardedAdFailedToDisplayEvent;    
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent += OnRewardedAdReceivedRewardEvent;    
        MaxSdkCallbacks.OnRewardedAdClickedEvent += OnRewardedAdClickedEvent;

        
        MaxSdkCallbacks.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MaxSdkCallbacks.OnInterstitialLoadFailedEvent += OnInterstitialLoadFailedEvent; 
        MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent += OnInterstitialAdFailedToDisplayEvent;          
        MaxSdkCallbacks.OnInterstitialHiddenEvent += OnInterstitialDismissedEvent;        
        MaxSdkCallbacks.OnInterstitialClickedEvent += OnInterstitialClickedEvent;     
        MaxSdkCallbacks.OnInterstitialDisplayedEvent += OnInterstitialDisplayedEvent;

        MaxSdkAndroid.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        MaxSdkAndroid.InitializeSdk();

        _startInitTimestamp = Time.realtimeSinceStartup;
    }

    private void OnSdkInitializedEvent(MaxSdkBase.SdkConfiguration sdkConfiguration)
    {
        // Maps the SDK consent dialog state onto GDPRManager's user type; any state other than
        // Applies or DoesNotApply becomes Unknown, and approval is re-read right after.
        if (sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.Applies)
        {
            GDPRManager.OnReceiveUserType(GDPRUserType.ShowConsent);
        }
        else if (sdkConfiguration.ConsentDialogState == MaxSdkBase.ConsentDialogState.DoesNotApply)
        {
            GDPRManager.OnReceiveUserType(GDPRUserType.DontShowConsent);
        }
        else
        {
            GDPRManager.OnReceiveUserType(GDPRUserType.Unknown);
        }
        UpdateApproved();
    }

    void UpdateApproved()
    {
        // Approval starts a rewarded load. Revoking it only clears the flag, so IsCachedRewarded
        // then reports false even if an ad is loaded.
        if (GDPRManager.Approved)
        {
            _gdprApproved = true;
            LoadRewardedAd();
        }
        else
        {
            _gdprApproved = false;
        }
    }

    public bool IsCachedRewarded()
    {
        // Reports ready only if every gate passes and the SDK has an ad for ADUNIT_REWARDED.
        if (isLowMemoryDevice)
            return false;

        if (!_gdprApproved)
            return false;

        if (!_rewardedServerOn)
            return false;

        return MaxSdkAndroid.IsRewardedAdReady(ADUNIT_REWARDED);
    }

    public void LoadRewardedAd()
    {
        if (isLowMemoryDevice)
            return;

        if (!_rewardedServerOn)
            return;

        if (!_gdprApproved)
            return;

        // No reload is started while an ad is ready.
        if (IsCachedRewarded())
            return;

        // The 30 s fallback retry is armed unless cheat mode and blockAutoCache are both on. The
        // failed-load event shortens it to 2 s and the loaded event cancels it.
        if (!GameManager.Instance.IsCheat || !blockAutoCache)
            _tryLoadRewardedWaitingTimeSecsPassed = TRY_LOAD_REWARDED_WAITING_TIME_SECS * 15f;

        MaxSdkAndroid.LoadRewardedAd(ADUNIT_REWARDED);
    }

    public void ShowRewardedAds(System.Action<bool> callback, string placement, bool autoResumeBg = true)
    {
        // Each gate that refuses answers the callback with false at once and shows nothing.
        if (isLowMemoryDevice) 
        {
            if (callback != null)
                callback(false);
			return;
        }

        if (!_rewardedServerOn) 
        {
            if (callback != null)
                callback(false);
			return;
        }

        if (!_gdprApproved)
        {
            if (callback != null)
                callback(false);
            return;
        }

        // Shows the connecting canvas with the 45 s recover time while the ad runs; HIDDENREWARDED
        // hides it again.
        ConnectingServerCanvas.instance.Show(INPUT_RECOVER_TIME_REWARDED);

        SoundManager.Instance.StopBGMusic();

        LogEventHelper.Instance.ShowAds();

        _autoResumeBg = autoResumeBg;

        // The view count and tracking advance on every show that passes the gates, whether or not
        // the reward is later granted.
        GameManager.Instance.User.Ad_viewCount = GameManager.Instance.User.Ad_viewCount + 1;
        GameManager.Instance.AdjustHelper.PlayVideoAd();
        _callback = callback;
        // Cleared so that the callback reports true only if this ad's reward event fires before it
        // closes.
        _rewardApproved = false;
        // A 120 s fallback reload is armed while the ad plays; later events replace it.
        if (!GameManager.Instance.IsCheat || !blockAutoCache)
            _tryLoadRewardedWaitingTimeSecsPassed = TRY_LOAD_REWARDED_WAITING_TIME_SECS * 60f;

        MaxSdkAndroid.ShowRewardedAd(ADUNIT_REWARDED);
    }

    private void OnRewardedAdLoadedEvent(string adUnitId)
    {
        _tryLoadRewardedWaitingTimeSecsPassed = -1f;
    }

    private void OnRewardedAdLoadFailedEvent(string adUnitId, int errorCode)
    {
        _tryLoadRewardedWaitingTimeSecsPassed = TRY_LOAD_REWARDED_WAITING_TIME_SECS;
    }

    private void OnRewardedAdDismissedEvent(string adUnitId)
    {
        // In cheat mode with simulateAdsStuck set, the close is ignored: there is no reload, the
        // canvas stays up and the callback is not answered.
        if (GameManager.Instance.IsCheat && simulateAdsStuck)
            return;

        LoadRewardedAd();
        
        // Both a close and a failed display answer the callback through HIDDENREWARDED, so a
        // failed display reports whatever _rewardApproved holds, which is false unless the reward
        // event already fired.
        StartCoroutine(HIDDENREWARDED());
    }

    private void RewardedAdFailedToDisplayEvent(string adUnitId, int errorCode)
    {
        LoadRewardedAd();

        StartCoroutine(HIDDENREWARDED());
    }

    private void OnRewardedAdDisplayedEvent(string adUnitId)
    {
    }

    private void OnRewardedAdReceivedRewardEvent(string adUnitId, MaxSdkBase.Reward reward)
    {
        _rewardApproved = true;

        // After a reward, the fallback reload is shortened from 120 s to 30 s.
        if (!GameManager.Instance.IsCheat || !blockAutoCache)
            _tryLoadRewardedWaitingTimeSecsPassed = TRY_LOAD_REWARDED_WAITING_TIME_SECS * 15;
    }

    private void OnRewardedAdClickedEvent(string adUnitId)
    {
    }

    public bool ShowInterstitial(AdsPosition position, System.Action<bool> callback = null)
    {
        if (_callback != null)
            _callback(false);
        return false;
    }

    public void ShowInterstitialCheat(System.Action<bool> callback)
    {
    }

    public bool IsCachedInterstitial()
    {
        return false;
    }

    public void TryCacheInterstitial(UserModel user)
    {
    }

    public void LoadInterstitial()
    {
    }

    private void OnInterstitialLoadedEvent(string adUnitId)
    {
        _tryLoadInterWaitingTimeSecsPassed = -1f;
    }

    private void OnInterstitialLoadFailedEvent(string adUnitId, int errorCode)
    {
        _tryLoadInterWaitingTimeSecsPassed = TRY_LOAD_INTER_WAITING_TIME_SECS;
    }

    private void OnInterstitialAdFailedToDisplayEvent(string adUnitId, int errorCode)
    {
        HideInter();
        LoadInterstitial();
    }

    private void OnInterstitialDismissedEvent(string adUnitId)
    {
        if (GameManager.Instance.IsCheat && simulateAdsStuck)
            return;

        Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.PlayOver, _playingOrLastPosition, InterstitialAdsFailedReason.None, _playingOrLastPlatform);
        HideInter();
        LoadInterstitial();
    }

    private void OnInterstitialClickedEvent(string adUnitId)
    {
        Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.ClickToStore, _playingOrLastPosition, InterstitialAdsFailedReason.None, _playingOrLastPlatform);
    }

    private void OnInterstitialDisplayedEvent(string adUnitId)
    {
    }

    void HideInter()
    {
        // Resumes music, hides the canvas, and answers the pending callback once before dropping
        // it.
        SoundManager.Instance.ResumeBGMusic();
        ConnectingServerCanvas.instance.Hide();
        if (_callback != null)
        {
            _callback(_rewardApproved);
            _callback = null;
        }
    }

    IEnumerator HIDDENREWARDED()
    {
        ConnectingServerCanvas.instance.Show();
        // Holds the canvas for 0.4 s of scaled time before resuming music and answering the
        // callback, then clears _callback so it is called at most once.
        yield return new WaitForSeconds(0.4f);
        if (_autoResumeBg)
            SoundManager.Instance.ResumeBGMusic();
        ConnectingServerCanvas.instance.Hide();
        if (_callback != null)
        {
            _callback(_rewardApproved);
            _callback = null;
        }
    }

    public void ClearCallBackIfIsIt(Action<bool> callback)
    {
        // Drops the pending callback only if it is the same delegate, so a caller can withdraw its
        // own callback without cancelling another caller's.
        if (_callback == callback)
        {
            _callback = null;
        }
    }
}
