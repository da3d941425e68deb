/*
 * Drives the duck event's map entry button. It shows the ducks collected in the current group of
 * five as a label and a progress bar, and animates each new duck. AddOneDuck moves a local display
 * count ahead of the user model and tweens the bar. When the tween ends and no flying-duck objects
 * remain, a finished group plays the heart animation, and then SetDisplayCount resyncs the view
 * and clears isPlayingAnim. The static Instance is set in Awake and cleared in OnDestroy so flying
 * ducks can find this entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class FindDucksActivityEntry : ActivityEntry
{
    public static FindDucksActivityEntry Instance { get; private set; }

    [SerializeField]
    private MaskedProgressBar _progressBar;
    [SerializeField]
    private Text _countLabel;
    [SerializeField]
    private Text _timeLabel;
    [SerializeField]
    private SkeletonGraphic _plusSkeleton;
    [SerializeField]
    private SkeletonGraphic _heartSkeleton;

    /// <summary>
    /// Count shown for the current group, kept apart from the user model so the animation can run
    /// ahead of it; it wraps back by 5.
    /// </summary>
    private int _curDisplayCount;
    /// <summary>
    /// Set when a duck completes a group of five, and consumed once by OnProgressBarAnimComplete to
    /// play the heart animation.
    /// </summary>
    private bool _heartStrike;

    private ActivityController _controller;
    private ActivityController controller
    {
        get
        {
            // Looked up lazily and cached once non-null. While the manager has no controller for
            // this type it stays null and is retried on the next access.
            if (_controller == null)
            {
                _controller =
                    QuabeRex.Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks);
            }
            return _controller;
        }
    }

    private FindDucksActivityUserModel _userModel;
    private FindDucksActivityUserModel userModel
    {
        get
        {
            // Re-read from the controller on every access. If the controller is missing, the last
            // cached model, possibly null, is returned.
            if (controller != null)
            {
                _userModel = controller.GetUserModel<FindDucksActivityUserModel>();
            }
            return _userModel;
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void UpdateView()
    {
        isPlayingAnim = false;
        if (userModel != null)
        {
            // Ducks in the current group: for example, 12 ducks with 2 awards received shows 12 -
            // 2*5 = 2.
            SetDisplayCount(userModel.ducksCount - userModel.awardReceivedCount * 5);
        }
    }

    public void SetDisplayCount(int count)
    {
        isPlayingAnim = false;
        // Hides any leftover +1 effect and sets the bar without a tween, so this is the resting,
        // non-animated state.
        if (_plusSkeleton.gameObject.activeSelf)
        {
            _plusSkeleton.gameObject.SetActive(false);
        }
        if (_countLabel != null)
        {
            _countLabel.text = count + "/" + _progressBar.MaxValue;
        }
        if (_progressBar != null)
        {
            _progressBar.SetValueImmedia(count);
        }
        _curDisplayCount = count;
    }

    // 捡一个鸭子
    public void AddOneDuck(bool addAfterShown)
    {
        isPlayingAnim = true;

        // addAfterShown takes the same path as false: the call re-enters with false and returns.
        if (addAfterShown)
        {
            AddOneDuck(false);
            return;
        }

        if (_plusSkeleton != null)
        {
            _plusSkeleton.gameObject.SetActive(true);
            _plusSkeleton.AnimationState.SetAnimation(0, "strike", false);
        }
        // Example: shown 4, a duck arrives, count becomes 5, _heartStrike is set and there is no
        // wrap. At 5 with the tween unfinished, the next duck makes 6, which wraps to 1; the bar,
        // still above 1, snaps to 0 before tweening to 1.
        _curDisplayCount++;
        _heartStrike = _heartStrike || _curDisplayCount == 5;
        if (_curDisplayCount > 5)
        {
            _curDisplayCount -= 5;
        }

        if (_progressBar != null)
        {
            if (_progressBar.CurrValue > _curDisplayCount)
            {
                _progressBar.SetValueImmedia(0);
            }
            _progressBar.SetValueTween(_curDisplayCount, OnProgressBarAnimComplete);
        }

        if (_countLabel != null)
        {
            _countLabel.text = string.Format("{0}/{1}", _curDisplayCount, _progressBar.MaxValue);
        }
    }

    private void OnProgressBarAnimComplete()
    {
        // While other flying ducks are still alive nothing is finalised; the completion after the
        // last duck does the wrap and the resync.
        if (FindDucksActivityMapDuckFly.instanceCount == 0)
        {
            // A full group of 5 shows as 0 once its tween has finished.
            if (_curDisplayCount >= 5)
            {
                _curDisplayCount -= 5;
            }

            if (_heartStrike)
            {
                _heartStrike = false;
                _heartSkeleton.AnimationState.SetAnimation(0, "strike", false);
                // The handler is added here and removed in OnHeartAnimComplete, so each heart
                // strike adds exactly one.
                _heartSkeleton.AnimationState.Complete += OnHeartAnimComplete;
            }
            else
            {
                // With no heart animation, the view resyncs after half a second through the
                // string-named Invoke, which OnDisable and OnDestroy cancel.
                Invoke("OnAnimComplete", 0.5f);
            }
        }
    }

    private void OnHeartAnimComplete(TrackEntry trackEntry)
    {
        if (_heartSkeleton != null)
        {
            _heartSkeleton.AnimationState.Complete -= OnHeartAnimComplete;
            _heartSkeleton.AnimationState.SetAnimation(0, "still", false);
        }
        OnAnimComplete();
    }

    private void OnAnimComplete()
    {
        SetDisplayCount(_curDisplayCount);
    }

    public override void OnClick()
    {
        // Clicks are ignored unless the button is in the Stay state. The main panel opens only
        // while the activity period is Started, with false as its argument.
        if (state != MapButtonEntry.State.Stay)
        {
            return;
        }

        base.OnClick();

        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowFindDucksActivityMainUI(false);
        }
    }

    private void OnDisable()
    {
        // Cancelling the pending resync and clearing isPlayingAnim keeps a hidden entry from
        // staying flagged as mid-animation.
        if (IsInvoking("OnAnimComplete"))
        {
            CancelInvoke("OnAnimComplete");
        }
        isPlayingAnim = false;
    }

    private void OnDestroy()
    {
        if (IsInvoking("OnAnimComplete"))
        {
            CancelInvoke("OnAnimComplete");
        }
        isPlayingAnim = false;
        Instance = null;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return userModel;
    }

    protected override Text GetTimeLabel()
    {
        return _timeLabel;
    }
}
