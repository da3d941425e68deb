/*
 * Heads-up display for the Halloween activity map: a per-period progress bar, the level label, the
 * remaining-time label and buttons that open the intro, settings, start-level, status and purchase
 * popups. Show and Hide play the UIElementEffect animations of all children. A subscription to
 * UIBoxOverlay changes hides the display while a box overlay is up and shows it again afterward.
 * The user model is read once in Awake and shared by the view, the timer and the button handlers,
 * which act only while the activity period allows.
 */
using System;
using QuabeRex;
using UnityEngine;

public class HalloweenActivityMapUI : MapUIBase
{
    private static HalloweenActivityMapUI _instance = null;
    public static HalloweenActivityMapUI Instance
    {
        get { return _instance; }
    }

    public MaskedProgressBar p1Progress;
    /// <summary>
    /// Each bar's values array maps a win count to a fill value; lookups clamp the index to the
    /// last element, so counts past the end show the final value.
    /// </summary>
    public float[] p1ProgressValues;
    public MaskedProgressBar p2Progress;
    public float[] p2ProgressValues;
    public MaskedProgressBar p3Progress;
    public float[] p3ProgressValues;
    public MaskedProgressBar p4Progress;
    public float[] p4ProgressValues;
    public UnityEngine.UI.Text timeLabel;
    public UnityEngine.UI.Text levelLabel;

    public UnityEngine.GameObject levelBtn;

    private HalloweenActivityUserModel _userModel;
    private bool _hasBox = false;
    /// <summary>
    /// Starts at -1 so the first Update normally sees a change and writes the time label.
    /// </summary>
    private double _lastTimeLeft = -1;

    protected override void Awake()
    {
        base.Awake();

        _hasBox = UIBoxOverlay.HasBox();
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);

        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);

        _instance = this;
    }

    public override void Show()
    {
        base.Show();
        PlayShowAnimation();
    }

    public void InitView(int period, int winCount)
    {
        // Only the bar matching period stays active; a period outside 0 to 3 hides all four and
        // sets none.
        p1Progress.gameObject.SetActive(period == 0);
        p2Progress.gameObject.SetActive(period == 1);
        p3Progress.gameObject.SetActive(period == 2);
        p4Progress.gameObject.SetActive(period == 3);


        if(period == 0) {
            // With five values and winCount 7 the index is min(7, 4) = 4, the last value.
            p1Progress.SetValueImmedia(p1ProgressValues[Math.Min(winCount, p1ProgressValues.Length - 1)]);
        } else if(period == 1) {
            p2Progress.SetValueImmedia(p2ProgressValues[Math.Min(winCount, p2ProgressValues.Length - 1)]);
        } else if(period == 2) {
            p3Progress.SetValueImmedia(p3ProgressValues[Math.Min(winCount, p3ProgressValues.Length - 1)]);
        } else if(period == 3) {
            p4Progress.SetValueImmedia(p4ProgressValues[Math.Min(winCount, p4ProgressValues.Length - 1)]);
        }
        if (_userModel != null)
        {
            var periodLevels = HalloweenActivityConfig.Current.GetLevels(_userModel.period);
            int maxLevelCount = periodLevels.Count;
            // The label reads from the user model rather than the arguments, showing period plus
            // one and the next level capped at the period's level count: period 1 and winCount 5
            // with 5 levels gives "2-5".
            levelLabel.text = (_userModel.period + 1) + "-" + Mathf.Min(_userModel.winCount + 1, maxLevelCount);
        }
        // The level button appears only while the period is exactly Started.
        levelBtn.SetActive(Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A) == ActivityPeriod.Started);
        
    }

    public void OnLevelWin()
    {
        if (_userModel != null)
        {
            // The tween targets the value for the model's current winCount, so the bar advances
            // only if the win has already been recorded there.
            int lastLevel = _userModel.winCount;
            if (_userModel.period == 0)
            {
               p1Progress.SetValueTween(p1ProgressValues[Math.Min(lastLevel, p1ProgressValues.Length - 1)], null);
            } else if (_userModel.period == 1)
            {
                p2Progress.SetValueTween(p2ProgressValues[Math.Min(lastLevel, p2ProgressValues.Length - 1)], null);
            } else if (_userModel.period == 2)
            {
                p3Progress.SetValueTween(p3ProgressValues[Math.Min(lastLevel, p3ProgressValues.Length - 1)], null);
            } else if (_userModel.period == 3)
            {
                p4Progress.SetValueTween(p4ProgressValues[Math.Min(lastLevel, p4ProgressValues.Length - 1)], null);
            }
        }
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].ShowAnim();
        }
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float hideAnimTime = 0f;
        // The hide delay is the longest child hide animation, or 0 when there are none, and it is
        // passed to the timed Hide overload.
        float time = PlayHideAnimation();
        hideAnimTime = Mathf.Max(hideAnimTime, time);

        this.Hide(hideAnimTime, status, cutscene, type);
    }

    public float PlayHideAnimation()
    {
        float maxTime = 0f;
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            maxTime = Mathf.Max(effects[i].HideAnim(), maxTime);
        }
        return maxTime;
    }

    public bool IsHideAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i].IsHideAction)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i].IsShowAction)
            {
                return true;
            }
        }
        return false;
    }

    public override void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        base.OnHopEnvStatusChanged(status);
    }

    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Acts only while this display is active and the overlay state has actually flipped, so
        // repeated events with the same state do nothing.
        if (this.IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
                // A hide or show animation that is already running is not restarted; reappearing
                // goes through Show, which replays the child show animations.
                if (!this.IsHideAnimation())
                    PlayHideAnimation();
            }
            else
            {
                if (!this.IsShowAnimation())
                    this.Show();
            }
        }
    }

    void Update()
    {
        // The label is reformatted only when timeLeft changes, not on every frame.
        if (_userModel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    public void OnIntroBtnClicked()
    {
        ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A);
        if (ActivityManager.IsStarted2Completed(period))
        {
            PopupPanelManager.Current.ShowHalloweenActivityIntroUI();
        }
    }

    public void OnSettingBtnClicked()
    {
        ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A);
        if (ActivityManager.IsStarted2Completed(period))
        {
            SoundManager.Instance.MapLevelButtonOn();
            PopupPanelManager.Current.ShowSettingBox();
        }
    }

    public void OnHomeBtnClocked()
    {
        EventManager.ExecuteEvent("LeaveHalloweenActivityMap");
    }

    public void OnPlayBtnClicked()
    {
        if (_userModel != null)
        {
            ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A);
            if (period == ActivityPeriod.Started)
            {
                // Exactly zero energy opens the purchase popup; otherwise tutorial progress is
                // marked done and the start box opens for the activity's next level.
                if (_userModel.energyLeft == 0)
                {
                    PopupPanelManager.Current.ShowHalloweenActivityBuyEnergyUI();
                }
                else
                {
                    Singleton<TutorManager>.Instance.TutoDone();
                    SoundManager.Instance.MapLevelButtonOn();
                    PopupPanelManager.Current.ShowStartBox(Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity), PopupPanelWayType.Normal, ShowStartBoxReason.fromHalloweenActivity);
                }
            }
        }
    }

    public void OnProgressBarClicked()
    {
        if (_userModel != null)
        {
            ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A);
            if (ActivityManager.IsStarted2Completed(period))
            {
                PopupPanelManager.Current.ShowHalloweenActivityStatusUI();
                // Once the activity is Completed, the tracked value is period plus one, otherwise
                // the current period; a completed period 3 tracks "4".
                Tracker.Instance.TrackHalloweenInfo((period == ActivityPeriod.Completed ? _userModel.period + 1 : _userModel.period).ToString());
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unregistering with the same handler stops overlay events from reaching a destroyed view.
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        _instance = null;
    }


}
