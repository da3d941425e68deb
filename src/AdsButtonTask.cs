/*
 * A slide-in ad button for the extra-tasks placement that pays a coin reward after a successful
 * watch and hides its own panel once it stops being visible. Awake builds two curve templates
 * bound to _content. SlideIn and MoveContent drive the in-curve back to local x 0, and SlideOut
 * drives the out-curve away, with each item delayed by its index. Visibility, count, unlock and
 * pay rules come from VideoAdsConfModel.Current and the user's videoAdsModel, and the overrides
 * hand them to the AdsButton base class.
 */
using System;
using QuabeRex.Actions;
using UnityEngine;

public class AdsButtonTask : AdsButton
{
    /// <summary>
    /// When true, CheckVisible returns true whatever the base rules decide; being static, it
    /// applies to every instance at once.
    /// </summary>
    public static bool forceShow = false;
    [SerializeField]
    private Transform _content;
    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private MapUITask _mapUITask;
    private CurveTemplate _curveIn;
    private CurveTemplate _curveOut;
    /// <summary>
    /// World position of _content saved by CacheWorldPosition and written back by
    /// RestoreCachedWorldPosition; it only holds a real value after a cache call.
    /// </summary>
    private Vector3 _cachedWorldPosition;

    protected override void Awake()
    {
        base.Awake();

        InitAnimInOut();
    }

    public void CacheWorldPosition()
    {
        _cachedWorldPosition = _content.position;
    }

    public void RestoreCachedWorldPosition()
    {
        _content.position = _cachedWorldPosition;
    }

    private void InitAnimInOut()
    {
        _curveIn = AssetUtility.CreateCurveTemplate("window2_in");
        _curveIn.target = _content;
        // With autoDestroy off the template is kept, and SlideIn, SlideOut and MoveContent restart
        // it by toggling isExecute.
        _curveIn.info.autoDestroy = false;
        _curveIn.info.duration = 1f;

        _curveOut = AssetUtility.CreateCurveTemplate("window2_out");
        _curveOut.target = _content;
        _curveOut.info.autoDestroy = false;
        _curveOut.info.duration = 0.3f;
    }

    protected override void ShowAds()
    {
        base.ShowAds();

        if (!gameObject.activeSelf)
        {
            // If the base call left this button inactive, the parent of _content is hidden too and
            // the task map view is refreshed.
            _content.transform.parent.gameObject.SetActive(false);
            _mapUITask.UpdateView(false);
        }
    }

    protected override string placement { get { return HopVideoAds.PLACEMENT_EXTRA_TASKS; } }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);

        if (succ)
        {
            TrackReward();

            GameManager.Instance.User.videoAdsModel.watchedCountTask++;
            GameManager.Instance.User.AddCash(VideoAdsConfModel.Current.taskCoinsReward, TrackGotSource.VideoAds);
            UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, VideoAdsConfModel.Current.taskCoinsReward, false);

            PopupPanelManager.Current.ShowVideoAdsRewardBox();
        }

        // Visibility is re-evaluated after every result, success or not, and the block below hides
        // the container when that turned the button off.
        CheckVisibleAndSetActive(false);

        if (!gameObject.activeSelf)
        {
            _content.transform.parent.gameObject.SetActive(false);
            _mapUITask.UpdateView(false);
        }
    }

    public override bool CheckVisible()
    {
        bool display = base.CheckVisible();

        if (forceShow)
        {
            return true;
        }

        return display;
    }

    protected override bool CheckCountEnough()
    {
        // True once remainCountTask reaches zero or goes below it.
        return GameManager.Instance.User.videoAdsModel.remainCountTask <= 0;
    }

    protected override bool CheckTaskAnimationBlock()
    {
        return GameManager.Instance.User.taskLastAndNewState.WillHasAnimation();
    }

    public void SlideIn(int moveIndex, float itemWidth)
    {
        // If the curve is running, isExecute is cleared first; it is set again below after the new
        // delay and distance are written.
        if (_curveIn.isExecute)
            _curveIn.isExecute = false;

        _canvasGroup.alpha = 1f;
        // Places _content at local x = 3000 + index * itemWidth, so distanceX = -x brings it back
        // to x 0. For example, index 2 with width 200 gives x 3400 and a distance of -3400.
        SetContentOutScreenPos(moveIndex, itemWidth);
        // Each index adds 0.04 s of delay, which staggers the items: index 3 starts 0.12 s late.
        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = -_content.localPosition.x;
        _curveIn.isExecute = true;
    }

    public void SlideOut(int moveIndex, float itemWidth)
    {
        if (_curveOut.isExecute)
            _curveOut.isExecute = false;

        // Unlike SlideIn, this does not read the current position; it moves _content by -(3000 +
        // moveIndex * itemWidth) along x from wherever it is.
        float outX = 3000 + moveIndex * itemWidth;
        _curveOut.info.delay = moveIndex * 0.04f;
        _curveOut.info.distanceX = -outX;
        _curveOut.isExecute = true;
    }

    public void SetContentOutScreenPos(int index, float itemWidth)
    {
        float outX = 3000 + index * itemWidth;
        _content.localPosition = new Vector3(outX,
            _content.localPosition.y, _content.localPosition.z);
    }

    public void FadeAway(Action over)
    {
        // Fades _content over 0.5 s, then deactivates this button's GameObject and calls over if
        // one was given, so over runs only after the fade.
        _content.gameObject.RunActions(new MTFadeOut(0.5f), new MTCallFunc(() =>
            {
                this.gameObject.SetActive(false);

                if (over != null) over();
            }));
    }

    /// <summary>
    /// Like SlideIn but without the off-screen placement: it slides from the current local x back
    /// to x 0.
    /// </summary>
    public void MoveContent(int moveIndex)
    {
        if (_curveIn.isExecute)
            _curveIn.isExecute = false;

        _canvasGroup.alpha = 1f;

        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = -_content.localPosition.x;
        _curveIn.isExecute = true;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfModel.Current.taskShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.Task;
    }

    public override string GetAward()
    {
        // The award string is the diamond system id and the coin reward joined by a dot, such as
        // "<diamond id>.50" for a reward of 50.
        return UserModel.GetSystemId(SysteItemType.Diamond) + "." + VideoAdsConfModel.Current.taskCoinsReward;
    }

    protected override bool AllTaskComplete()
    {
        // Counts tasks in Active or Build status; a count of zero means every task is complete.
        return GameManager.Instance.User.GetTasks(TaskStatus.Active, TaskStatus.Build).Count == 0;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.taskUnlockLevel;
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.taskNeadRecordPay;
    }
}
