using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel after a won level: first the reward screens of the running activities (one after the
/// other, ActivityLvRewardUIManager), then the stars and coins the level gave. A tap once
/// "continue" shows moves on; when it closes, the stars and coins held back on the top bar are
/// counted in and the level's end goes on to the ads (RewardPanelController).
/// </summary>
public class UILevelReward : MonoBehaviour
{
    private const string PREFAB_PATH = "UIRewardAnimation/UILevelReward";

    private static UILevelReward _current;

    public SkeletonGraphic bgEffect;
    public Text continueWord;
    [SerializeField]
    private GameObject _levelReward;
    [SerializeField]
    private AdsButtonColdDownDoubleLevelWinCoins _doubleCoinsButton;

    private PropertyViewDelayInfo<int> _starDelayInfo;
    private PropertyViewDelayInfo<int> _goldDelayInfo;
    private PropertyViewDelayInfo<int> _adsGoldDelayInfo;
    private PropertyViewDelayInfo<int> _hardGoldDelayInfo;
    private ActivityLvRewardUIManager _activityRewards;
    private bool _showingActivities;

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public static void Show(PropertyViewDelayInfo<int> starDelayInfo, PropertyViewDelayInfo<int> goldDelayInfo)
    {
        if (_current == null)
        {
            GameObject go = AssetUtility.InstantiatePrefab(PREFAB_PATH);
            if (go != null)
            {
                _current = go.GetComponent<UILevelReward>();
            }
        }
        if (_current == null)
        {
            MTDebug.LogError("UILevelReward: no panel at " + PREFAB_PATH);
            RewardPanelController.current.Excute(RewardPanelController.ExcuteStatues.ShowingAds);
            return;
        }
        _current.ShowPanel(starDelayInfo, goldDelayInfo);
    }

    private void ShowPanel(PropertyViewDelayInfo<int> starDelayInfo, PropertyViewDelayInfo<int> goldDelayInfo)
    {
        _starDelayInfo = starDelayInfo;
        _goldDelayInfo = goldDelayInfo;
        gameObject.SetActive(true);
        if (_levelReward != null)
        {
            _levelReward.SetActive(false);
        }
        ShowContinueText(false);
        _activityRewards = new ActivityLvRewardUIManager(this);
        _showingActivities = _activityRewards.TryShow();
        if (!_showingActivities)
        {
            ShowLevelReward();
        }
    }

    private void ShowLevelReward()
    {
        _showingActivities = false;
        if (_levelReward != null)
        {
            _levelReward.SetActive(true);
        }
        if (_doubleCoinsButton != null)
        {
            _doubleCoinsButton.CheckVisibleAndSetActive();
        }
        // A hard main level's coins come to its type's coin rate (HardLevelController), in place of the
        // double-coins video that hides itself there; shown and held back as the video's are.
        if (HardLevelController.Instance.NeedIncreaseHardLevelReward())
        {
            float ratio;
            int extra = HardLevelController.Instance.HardLevelCoinRewardNum(LevelTopBar.Current.CoinReward, out ratio) - LevelTopBar.Current.CoinReward;
            if (extra > 0)
            {
                GameManager.Instance.User.AddCash(extra, TrackGotSource.LevelReward);
                _hardGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, extra);
                LevelTopBar.Current.AddCash(extra);
            }
        }
        ShowContinueText(true);
    }

    /// <summary>
    /// A video ad watched for more coins: the level's coins come to the config's multiple of them
    /// (LevelTopBar.CoinReward times levelWinCoinsTimes), shown on the level's coin counter and held
    /// back on the top bar like the rest; the button that gave them fades away.
    /// </summary>
    public void DoubleCoins()
    {
        int extra = Mathf.RoundToInt(LevelTopBar.Current.CoinReward * (VideoAdsConfModel.Current.levelWinCoinsTimes - 1f));
        if (extra <= 0)
        {
            return;
        }
        GameManager.Instance.User.AddCash(extra, TrackGotSource.VideoAds);
        _adsGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, extra);
        LevelTopBar.Current.AddCash(extra);
        if (_doubleCoinsButton != null)
        {
            _doubleCoinsButton.FadeAway();
        }
    }

    public void ShowContinueText(bool show)
    {
        if (continueWord != null)
        {
            continueWord.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// A tap on the panel.
    /// </summary>
    public void OnClick()
    {
        if (_showingActivities)
        {
            _activityRewards.OnClick();
        }
        else if (continueWord == null || continueWord.gameObject.activeSelf)
        {
            Hide();
        }
    }

    public void Hide()
    {
        if (_showingActivities)
        {
            // The activities' screens are done; the level's own reward comes last.
            ShowLevelReward();
            return;
        }
        if (_starDelayInfo != null)
        {
            UserInfo.Current.starPropertyView.RemoveDelayInfo(_starDelayInfo);
            _starDelayInfo = null;
        }
        if (_goldDelayInfo != null)
        {
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(_goldDelayInfo);
            _goldDelayInfo = null;
        }
        if (_adsGoldDelayInfo != null)
        {
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(_adsGoldDelayInfo);
            _adsGoldDelayInfo = null;
        }
        if (_hardGoldDelayInfo != null)
        {
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(_hardGoldDelayInfo);
            _hardGoldDelayInfo = null;
        }
        gameObject.SetActive(false);
        RewardPanelController.current.Excute(RewardPanelController.ExcuteStatues.ShowingAds);
    }
}
