/*
 * Shows the juicer event's how-to-play popup. It tracks an open event ("0") and a close event
 * ("1"), each tagged with how the popup was opened and the activity id. Closing stays blocked
 * until the "strike" Spine animation finishes. After that, a tap-to-continue prompt fades in and
 * "still" loops. When the popup was auto-shown, hiding it opens the main UI.
 */
using QuabeRex.Actions;
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class JuicerActivityIntroUI : PopupPanel
{
    public enum OpenSource
    {
        AutoShow,
        FromMainUIIntroBtn,
    }

    OpenSource _openSource;

    [SerializeField]
    SkeletonGraphic[] _spine;
    [SerializeField]
    CanvasGroup _tapToContinueCanvasGroup;
    [SerializeField]
    Text _buttonText;

    bool _isSpineComplete;

    public static JuicerActivityIntroUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;

        OnHideDone += OnIntroUIHideDone;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _buttonText.gameObject.SetActive(false);

        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        int activityId = controller.GetConfig().Id;

        // The panel's show data must be an OpenSource value; "0" marks AutoShow and "1" marks
        // opening from the main UI button.
        _openSource = (OpenSource)_popupPanelAnimInfo.data;
        string howToPlayType = _openSource == OpenSource.AutoShow ? "0" : "1";

        Tracker.Instance.TrackJuicerActivityHowToPlay("0", howToPlayType, activityId.ToString());

        _isSpineComplete = false;
        _tapToContinueCanvasGroup.alpha = 0;
    }

    public void OnClose()
    {
        // Taps are ignored while the popup is hiding or before "strike" has completed.
        if (IsHiding() || !_isSpineComplete)
        {
            return;
        }

        PopupPanelManager.Current.HideJuicerActivityIntroUI(this);

        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.JuicerEvent, false);
        int activityId = controller.GetConfig().Id;

        string howToPlayType = _openSource == OpenSource.AutoShow ? "0" : "1";

        Tracker.Instance.TrackJuicerActivityHowToPlay("1", howToPlayType, activityId.ToString());
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        // Escape goes through OnClose and reports success even when OnClose returns early.
        OnClose();
        return true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }


    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        SpineUtil.PlayAnim(_spine, "strike", false);

        _buttonText.gameObject.RunActions(
            new MTDelayTime(0.8f), 
            new MTCallFunc(() => 
                {
                    _buttonText.gameObject.SetActive(true);
                }
            )
        );

        // Only the last Spine in the array is watched for completion. The handler is removed again
        // when hiding starts.
        _spine[_spine.Length - 1].AnimationState.Complete += OnSpineComplete;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        _spine[_spine.Length - 1].AnimationState.Complete -= OnSpineComplete;
    }
    
    void OnIntroUIHideDone()
    {
        // The handler removes itself, so the follow-up runs at most once per instance.
        OnHideDone -= OnIntroUIHideDone;

        if (_openSource == OpenSource.AutoShow)
        {
            PopupPanelManager.Current.ShowJuicerActivityMainUI(JuicerActivityMainUI.OpenSource.AfterTutoUIAutoShow);
        }
    }

    void OnSpineComplete(Spine.TrackEntry trackEntry)
    {
        // Any animation name containing "strike" counts as complete.
        if (trackEntry.animation.Name.Contains("strike"))
        {
            _isSpineComplete = true;

            _tapToContinueCanvasGroup.gameObject.RunAction(new MTFadeIn(0.3f));
            SpineUtil.PlayAnim(_spine, "still", true);
        }
    }
}
