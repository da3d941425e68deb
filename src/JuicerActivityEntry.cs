/*
 * Drives the juicer event's entry button. UpdateView binds the entry to the event's user model and
 * destroys the entry when the model is missing. A click opens the main UI. PlayCollectAnim shows a
 * "+N" label for 2 seconds, hides it, runs a 0.4s breathe curve on the icon, and fires the
 * caller's callback 0.5s later. While this runs, isPlayingAnim blocks clicks. OnDisable and
 * OnDestroy move the animation forward early.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JuicerActivityEntry : ActivityEntry
{
    JuicerActivityUserModel _userModel;

    [SerializeField]
    GameObject _iconObject;
    [SerializeField]
    Text _timeLabel;
    [SerializeField]
    GameObject _collectObject;
    [SerializeField]
    Text _collectLabel;

    /// <summary>
    /// The count is stored in a field because the label is written only after the visibility check
    /// in the public overload.
    /// </summary>
    int _totalCollectCount;
    Action _onCollectAnimComplete;
    /// <summary>
    /// Counts collect starts. Each timeout captures the value when it is scheduled and acts only if
    /// the value is unchanged.
    /// </summary>
    int _collectAnimSequence;

    public static JuicerActivityEntry Instance { get; private set; }

    public override ActivityType GetActivityType()
    {
        return ActivityType.JuicerEvent;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return _timeLabel;
    }

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    public override void UpdateView()
    {
        isPlayingAnim = false;

        // The entry is destroyed if there is no controller or its model is not a
        // JuicerActivityUserModel.
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        if (controller == null)
        {
            DestroyEntry();
            return;
        }

        _userModel = controller.GetUserModel() as JuicerActivityUserModel;
        if (_userModel == null)
        {
            DestroyEntry();
            return;
        }

        _collectObject.SetActive(false);
    }

    public override void OnClick()
    {
        if (state != State.Stay)
        {
            return;
        }

        if (isPlayingAnim)
        {
            return;
        }

        base.OnClick();

        OnClicked();
    }

    public void OnClicked()
    {
        // The main UI opens only when the event's period is Started and its status is Normal.
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(GetActivityType()) == ActivityPeriod.Started
           && QuabeRex.Singleton<ActivityManager>.Instance.GetStatus(GetActivityType()) == ActivityStatus.Normal)
        {
            PopupPanelManager.Current.ShowJuicerActivityMainUI(JuicerActivityMainUI.OpenSource.FromEntry);
        }
    }

    public void PlayCollectAnim(int totalCollectCount, Action onComplete = null)
    {
        // Starting a new collect mid-animation first completes the previous one, so the earlier
        // callback still runs.
        if (isPlayingAnim)
        {
            OnCollectComplete();
        }
        _collectAnimSequence++;
        _totalCollectCount = totalCollectCount;
        _onCollectAnimComplete = onComplete;
        isPlayingAnim = true;

        // If the entry is hidden or has no collect object, the label step is skipped and the shake
        // step runs directly.
        if (gameObject.activeInHierarchy && _collectObject != null)
        {
            PlayCollectAnim();
        }
        else
        {
            OnCollectAnimFinish();
        }
    }

    private void PlayCollectAnim()
    {
        if (_collectLabel != null)
        {
            _collectLabel.text = "+" + _totalCollectCount.ToString();
        }
        if (_collectObject != null)
        {
            _collectObject.SetActive(true);
            // Example: a first collect schedules a timeout with sequence 1. A second collect
            // raises the counter to 2, so the first timeout finds 1 != 2 and does nothing.
            int sequence = _collectAnimSequence;
            Hop.iTweenUtils.CreateTimeout(_collectObject, 2f, () =>
            {
                if (sequence == _collectAnimSequence)
                {
                    OnCollectAnimFinish();
                }
            });
        }
    }
    
    private void PlayShakeCurveAnim()
    {
        // When inactive, no curve is played and completion is immediate.
        if (gameObject != null && gameObject.activeInHierarchy)
        {
            CurveTemplate template = AssetUtility.CreateCurveTemplate("button_Breathe");
            template.target = _iconObject.transform;
            template.info.distanceX = 0;
            template.info.distanceY = 0;
            template.info.duration = 0.4f;
            template.info.loop = false;
            template.info.delay = 0f;
            template.isExecute = true;
            // The 0.5s delay outlasts the 0.4s curve, so the callback fires after the icon
            // settles.
            Invoke("OnCollectComplete", 0.5f);
        }
        else
        {
            OnCollectComplete();
        }
    }

    void OnCollectAnimFinish()
    {
        if (_collectObject != null)
        {
            _collectObject.SetActive(false);
        }
        PlayShakeCurveAnim();
    }

    void OnCollectComplete()
    {
        // Cancels the scheduled call, so a forced early completion does not run the callback a
        // second time.
        CancelInvoke("OnCollectComplete");
        isPlayingAnim = false;

        if (_onCollectAnimComplete != null)
        {
            _onCollectAnimComplete();
        }
    }

    void OnDisable()
    {
        if (isPlayingAnim)
        {
            OnCollectAnimFinish();
        }
    }

    void OnDestroy()
    {
        if (isPlayingAnim)
        {
            OnCollectComplete();
        }

        Instance = null;
    }
}
