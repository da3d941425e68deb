using System;
using UnityEngine;

/// <summary>
/// Shown after a task video ad paid its coins: the coins fly to the top bar (the bar counts them
/// in then), and the box offers another video (AdsButtonTaskReward). While the coins fly
/// (inAnimationIsPlaying) or a tap is being handled (blockEvent) taps are ignored.
/// </summary>
public class VideoAdsRewardBox : PopupPanel
{
    [SerializeField]
    private GameObject _coinAnim;
    [SerializeField]
    private AdsButtonTaskReward _adsButton;
    public float coinAnimDelay = 0.3f;
    public float coinAnimTime = 1f;
    public float watchAnotherTime = 0.3f;

    [NonSerialized]
    public bool blockEvent;
    [NonSerialized]
    public bool inAnimationIsPlaying;

    private float _coinDelayLeft = -1f;
    private float _coinTimeLeft = -1f;
    private float _watchAnotherLeft = -1f;
    private Action _onWatchAnother;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _adsButton.CheckVisibleAndSetActive();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        DelayPlayCoinAnim();
    }

    /// <summary>
    /// The coins just paid fly to the top bar after a short wait.
    /// </summary>
    public void DelayPlayCoinAnim()
    {
        inAnimationIsPlaying = true;
        _coinDelayLeft = coinAnimDelay;
    }

    /// <summary>
    /// The box makes way for another video; onDone starts it.
    /// </summary>
    public void RewardWatchAnother(Action onDone)
    {
        _onWatchAnother = onDone;
        _watchAnotherLeft = watchAnotherTime;
    }

    private void Update()
    {
        if (_coinDelayLeft >= 0f)
        {
            _coinDelayLeft -= Time.deltaTime;
            if (_coinDelayLeft < 0f)
            {
                _coinAnim.SetActive(true);
                _coinTimeLeft = coinAnimTime;
            }
        }
        else if (_coinTimeLeft >= 0f)
        {
            _coinTimeLeft -= Time.deltaTime;
            if (_coinTimeLeft < 0f)
            {
                _coinAnim.SetActive(false);
                UserInfo.Current.goldPropertyView.ClearDelayValues();
                inAnimationIsPlaying = false;
            }
        }
        if (_watchAnotherLeft >= 0f)
        {
            _watchAnotherLeft -= Time.deltaTime;
            if (_watchAnotherLeft < 0f && _onWatchAnother != null)
            {
                Action done = _onWatchAnother;
                _onWatchAnother = null;
                done();
            }
        }
    }

    public void OnClose()
    {
        if (blockEvent || inAnimationIsPlaying)
        {
            return;
        }
        PopupPanelManager.Current.HideVideoAdsRewardBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
