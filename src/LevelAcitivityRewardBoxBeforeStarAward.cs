/*
 * Popup shown before the star award that moves its main content with a slide-down curve, holds it
 * and then slides it back up and hides. Awake builds both curves and sets _waitDelay to -1, so
 * Update does nothing yet. The show effect starts the slide-down, and its end arms a 1.8-second
 * wait. Update counts that down and starts the slide-up when it runs out or after a tap. The
 * slide-up's end hides the box, and the hide-done hook tells the level's activity manager this UI
 * has finished.
 */
using UnityEngine;

public class LevelAcitivityRewardBoxBeforeStarAward : PopupPanel
{
    protected bool _isBgTouched;
    protected float _waitDelay;

    protected CurveTemplate _slideDown;
    protected CurveTemplate _slideUp;

    private void InitCurve()
    {
        // Both curves travel this distance; for example, an orthographic size of 5 gives 5 * 100 +
        // 250 = 750.
        float screenHeight = Camera.main.orthographicSize * 100 + 250;
        this._slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        this._slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");

        this._slideDown.info.duration = 0.85f;
        this._slideUp.info.duration = 0.5f;

        this._slideDown.info.distanceY = screenHeight;
        this._slideUp.info.distanceY = screenHeight;

        this._slideDown.target = this.mainContent;
        this._slideUp.target = this.mainContent;

        this._slideDown.endCallBack = () =>
        {
            this.SetInitWaitDelay();
        };
        this._slideUp.endCallBack = () =>
        {
            PopupPanelManager.Current.HideBox(this);
        };
    }

    /// <summary>
    /// Subclasses can override this to change how long the content stays on screen.
    /// </summary>
    protected virtual void SetInitWaitDelay()
    {
        this._waitDelay = 1.8f;
    }

    protected override void Awake()
    {
        base.Awake();

        this.InitCurve();

        EventTriggerListener.Get(this.gameObject).onClick = new EventTriggerListener.VoidDelegate(this.OnPanelClick);

        this._waitDelay = -1;
    }

    private void OnPanelClick(GameObject obj)
    {
        this._isBgTouched = true;
    }

    public override void BoxOverlayClick()
    {
        this._isBgTouched = true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void PlayShowEffectSound() { }

    protected override void PlayHideEffectSound() { }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        this._slideDown.isExecute = true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();

        LevelController.Current.activityManager.OneShowedOverLevelRewardUIBeforeStarAward();
    }

    protected virtual void Update()
    {
        // A tap is only recorded here. If it came before the delay was armed, the first frame
        // after arming starts the slide-up.
        if (this._waitDelay > 0)
        {
            this._waitDelay -= Time.deltaTime;
            if (this._waitDelay <= 0 || this._isBgTouched)
            {
                this._slideUp.isExecute = true;
                // Setting -1 disarms the countdown, so the slide-up is triggered only once.
                this._waitDelay = -1;
            }
        }
    }
}
