/*
 * Shows the level's targets before play starts. Its content slides down, each active target pops
 * in with a stagger, and after a wait, or a tap that counts once the pops finish, it slides up.
 * The end of the slide-up starts the level and closes the panel. SetRequire must run before
 * InitRequireCurves because the pop curves are sized from the slots it activates.
 */
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

public class LevelRequirePreview : PopupPanel
{
    public Require[] Requires;
    const float DEFAULT_WAIT_DELAY = 0.8f;
    bool isBgTouched = false;
    /// <summary>
    /// Negative means idle; the slide-down end callback starts the countdown and RunMoveOutAction
    /// stops it again.
    /// </summary>
    float _waitDelay = 0;
    CurveTemplate slideDown = null;
    CurveTemplate slideUp = null;
    float extraY = 0;
    float baseWaitDelay = 0;

    void InitCurve()
    {
        // The slide distance grows with the camera size; for example an orthographic size of 5
        // gives 5*100+250 = 750.
        extraY = Camera.main.orthographicSize * 100 + 250;
        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        slideDown.info.delay = 1.4f;
        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.5f;
        slideDown.info.distanceY = extraY;
        slideUp.info.distanceY = extraY;
        slideDown.target = mainContent;
        slideUp.target = mainContent;

        slideDown.endCallBack = () => 
        {
            // Countdown equals pop time plus 0.8; Update treats the first baseWaitDelay seconds as
            // a phase where taps can't yet trigger the move-out.
            _waitDelay = baseWaitDelay + DEFAULT_WAIT_DELAY;
        };

        slideUp.endCallBack = () =>
        {
            LevelController.Current.LevelDoStart();
            PopupPanelManager.Current.HideLevelRequirePreviewBox(this);
        };       
    }

    protected override void Awake()
    {
        base.Awake();

        InitCurve();

        EventTriggerListener.Get(gameObject).onClick = this.OnPanelClick;
        // Starts idle so Update does nothing until the slide-down finishes.
        _waitDelay = -1;
    }

    private void OnPanelClick(GameObject obj)
    {
        this.isBgTouched = true;
    }
    public override void BoxOverlayClick()
    {
        this.isBgTouched = true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound()
    {
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        SetRequire(LevelController.Current.level.targets);
        
        InitRequireCurves();
        slideDown.isExecute = true;
    }

    void Update()
    {
        if (_waitDelay> 0)
        {
            _waitDelay -= Time.deltaTime;
            // Once less than 0.8 remains, the panel moves out on a tap made at any earlier point
            // or when time runs out. For example, with baseWaitDelay 0.6 the countdown starts at
            // 1.4, and a tap during the first 0.6 seconds only takes effect after that.
            if (_waitDelay < DEFAULT_WAIT_DELAY)
            {
                if (_waitDelay <= 0 || isBgTouched)
                {
                    RunMoveOutAction();
                    _waitDelay = -1;
                }
            }
        }
    }

    void InitRequireCurves()
    {
        int count = 0;
        for (int i = 0; i < this.Requires.Length; i++)
        {
            if (this.Requires[i].gameObject.activeSelf)
                count++;
        }

        baseWaitDelay = 0f;
        // SetRequire activates slots from index 0 up, so the first count slots are exactly the
        // active ones.
        for (int i = 0; i < count; i++)
        {
            CurveTemplate curve = AssetUtility.CreateCurveTemplate("popupJellyCurve_in");
            curve.target = Requires[i].transform.GetChild(0);
            curve.info.duration = 0.5f;
            // Pops start after the slide-down curve's length, each 0.05s later than the previous
            // one.
            curve.info.delay = slideDown.Length + 0.05f * i;
            curve.isExecute = true;

            // After the loop this holds the last pop's stagger plus curve duration; it stays 0
            // when no target is shown.
            baseWaitDelay = 0.05f * i + curve.Duration;
        }
    }

    void RunMoveOutAction()
    {
        SoundManager.Instance.PopupWindowUp();
        LevelController.Current.OnLevelPreviewMoveOut();
        ForceToMakeOverLayFade();
        slideUp.isExecute = true;
    }

    void ForceToMakeOverLayFade()
    {
        // Clears the overlay's dimming at once so it doesn't linger while the content slides up.
        _uiBoxOverlayInfo.alphaValue = 0;
        UIBoxOverlay.StaticUpdateView();
    }

    public void SetRequire(System.Collections.Generic.List<TargetModel> reqs)
    {
        List<TargetModel> validReqs = new List<TargetModel>();

        for (int i = 0; i < reqs.Count; i++)
        {
            TargetModel tm = reqs[i];
            // Targets of type None are dropped, and the rest keep their order.
            if (tm.type != ItemType.None)
            {
                validReqs.Add(tm);   
            }
        }

        int count = validReqs.Count;

        for (int i = 0; i < this.Requires.Length; i++)
        {
            Requires[i].gameObject.SetActive(false);
        }

        // With no valid targets every slot stays hidden and no pop curves run later.
        if (validReqs.Count < 1)
        {
            return;
        }

        for (int j = 0; j < validReqs.Count; j++)
        {
            Requires[j].gameObject.SetActive(true);
            Requires[j].InitView(RequireType.LevelRequirePreview, validReqs[j],LevelController.Current.levelSkinType);
        }
    }
}
