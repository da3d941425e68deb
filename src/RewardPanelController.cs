/*
 * Runs the end-of-level sequence as a state machine: activity reward popups, the level reward
 * panel, an interstitial ad, the sync choice box and finally the return to the map. Excute
 * switches state, resets the timer and runs that state's entry action, while Update only advances
 * the two waiting states once their delay passes or the level was skipped. Several steps call
 * Excute for the next state at once when they have nothing to show, or from a callback once their
 * UI finishes. The instance is reached through current, which creates its own GameObject when none
 * exists.
 */
using UnityEngine;

public class RewardPanelController : MonoBehaviour
{
    public enum ExcuteStatues
    {
        WaitingBeforeAll,
        WaitingLevelRewardPanel,
        ShowingLevelRewardPanel,
        ShowingAds,
        ShowingSyncPanel,
        BackMap,
        ShowingSpringSaleWater,
        ShowingActivityReward,
        ShowingJuicerReward
    }

    private const float DEFAULT_SHOW_UIREWARD_DELAY = 0.2f;
    private const float DEFAULT_SHOW_UIREWARD_DELAY1 = 0.3f;

    static RewardPanelController _current;
    private ExcuteStatues _excuteStatue = ExcuteStatues.WaitingBeforeAll;
    public static RewardPanelController current
    {
        get
        {
            // Created lazily with a new GameObject the first time current is read while no
            // instance exists.
            if (_current == null)
            {
                GameObject go = new GameObject("RewardPanelController");
                _current = go.AddComponent<RewardPanelController>();
            }
            return _current;
        }
    }

    void Update()
    {
        _statuTime += Time.deltaTime;
        switch (_excuteStatue)
        {
            case ExcuteStatues.WaitingBeforeAll:
                // Waits 0.2 seconds, or no time if the level was skipped, before the activity
                // reward step.
                if (_statuTime > DEFAULT_SHOW_UIREWARD_DELAY || LevelSkipBar.Instance.Skipped)
                {
                    Excute(ExcuteStatues.ShowingActivityReward);
                }
                break;
            case ExcuteStatues.WaitingLevelRewardPanel:
                // Waits 0.3 seconds; a skip only cuts this short when no activity reward UI is due
                // before the star award.
                if (_statuTime > DEFAULT_SHOW_UIREWARD_DELAY1 || (LevelSkipBar.Instance.Skipped && !LevelController.Current.activityManager.HasLevelRewardUIBeforeStarAward()))
                {
                    Excute(ExcuteStatues.ShowingLevelRewardPanel);
                }
                break;
        }
    }

    /// <summary>
    /// Seconds spent in the current state; Excute resets it and Update adds each frame's time.
    /// </summary>
    private float _statuTime = 0f;
    public void Excute(ExcuteStatues excuteStatue)
    {
        _excuteStatue = excuteStatue;
        _statuTime = 0;
        switch (excuteStatue)
        {
            case ExcuteStatues.WaitingBeforeAll:
                break;
            case ExcuteStatues.WaitingLevelRewardPanel:
                break;
            case ExcuteStatues.ShowingActivityReward:
                ShowActivityReward();//关卡结束后层级将激活的活动弹窗
                break;
            case ExcuteStatues.ShowingJuicerReward:
                ShowJuicerRewardPanel();
                break;
            case ExcuteStatues.ShowingLevelRewardPanel:
                ShowNormalPanel();
                break;
            case ExcuteStatues.ShowingAds:
                CheckAds();
                break;
            case ExcuteStatues.ShowingSyncPanel:
                ShowSyncBox();
                break;
            case ExcuteStatues.BackMap:
                GotoMapScene();
                break;
        }
    }

    /// <summary>
    /// 活动的通关弹窗
    /// </summary>
    public void ShowActivityReward()
    {
        // When no activity popup is shown, the sequence moves straight on to wait for the level
        // reward panel.
        if (!LevelController.Current.activityManager.TryLevelRewardUIBeforeStarAward())
        {
            Excute(ExcuteStatues.WaitingLevelRewardPanel);
        }
    }


    private void ShowSpringSaleWaterPanel()
    {
    }

    private void ShowJuicerRewardPanel()
    {
        if (QuabeRex.Singleton<ActivityManager>.Instance.IsNeedShowLevelAwardsUI(ActivityType.JuicerEvent, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            PopupPanelManager.Current.ShowBox(typeof(JuicerLevelReward));
        }
        else
        {
            Excute(ExcuteStatues.WaitingLevelRewardPanel);
        }
    }

    private void ShowSyncBox()
    {
        // Goes back to the map at once if the box cannot be shown, otherwise from its callback.
        if (!UserSyncChooseBox.CanShowUserSyncChooseBox((chooseServer) =>
        {
            Excute(ExcuteStatues.BackMap);
        }))
        {
            Excute(ExcuteStatues.BackMap);
        }
    }

    private void GotoMapScene()
    {
        QuabeRex.Singleton<GameManager>.Instance.GotoMapScene();
    }

    private void CheckAds()
    {
        // Levels that are not main or bonus levels skip the ad.
        if (!QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            Excute(ExcuteStatues.ShowingSyncPanel);
        }
        else
        {

            // If the interstitial is not shown the sequence advances at once; otherwise its
            // callback advances it whatever succ is.
            if (!HopVideoAds.instance.ShowInterstitial(AdsPosition.LevelWin, (succ) =>
            {
                Excute(ExcuteStatues.ShowingSyncPanel);
            }))
            {
                Excute(ExcuteStatues.ShowingSyncPanel);
            }

        }
    }

    private void ShowNormalPanel()
    {
        _excuteStatue = ExcuteStatues.ShowingLevelRewardPanel;

        // Without a level controller the reward panel is skipped and the ad step runs.
        if (LevelController.Current == null)
        {
            Excute(ExcuteStatues.ShowingAds);
            return;
        }


        UILevelReward.Show(LevelController.Current.StartDelayInfo, LevelController.Current.GoldDelayInfo);
    }
}
