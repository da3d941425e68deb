/*
 * Shows a congratulation tip that slides its main content down, holds it, then slides it back up
 * and asks the popup manager to hide it. Awake builds both curves. The show effect starts the down
 * slide, and its end starts a one-second timer. Update counts that timer down and starts the up
 * slide when it runs out, or earlier on a touch once 0.2 seconds have passed. When hiding is done,
 * the level controller is told.
 */
using UnityEngine;
using UnityEngine.UI;

public class CongratulationTip : PopupPanel
{
    private const float BASIC_WAIT_DELAY    = 0.2f;
    private const float DEFAULT_WAIT_DELAY  = 0.8f;

    private bool isBgTouched;
    
    private float _waitDelay;
    
    private CurveTemplate slideDown;
    private CurveTemplate slideUp;
    
    private void InitCurve()
    {
        // Slide distance grows with the orthographic camera size, e.g. size 5 gives 5 * 100 + 250
        // = 750.
        float distance_y = Camera.main.orthographicSize * 100 + 250;
        
        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        
        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.5f;
        
        slideDown.info.distanceY = distance_y;
        slideUp.info.distanceY = distance_y;
        
        slideDown.target = mainContent;
        slideUp.target = mainContent;

        slideDown.endCallBack = () =>
        {
            _waitDelay = 1f;
        };

        slideUp.endCallBack = () => 
        {
            PopupPanelManager.Current.HideCongratulationTip(this);
        };
    }
    
    protected override void Awake()
    {
        base.Awake();
        
        InitCurve();
        
        EventTriggerListener.Get(gameObject).onClick = OnPanelClick;
        
        // A negative delay keeps Update idle until the down slide ends.
        _waitDelay = -1f;
    }
    
    private void OnPanelClick(GameObject obj)
    {
        isBgTouched = true;
    }

    public override void BoxOverlayClick()
    {
        isBgTouched = true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void PlayShowEffectSound()
    {
    }

    protected override void PlayHideEffectSound()
    {
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        slideDown.isExecute = true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        LevelController.Current.OnHideCongratulationTip();
    }

    private void Update()
    {
        if (_waitDelay > 0f)
        {
            _waitDelay -= Time.deltaTime;
            // Below 0.8 means at least 0.2 seconds of the hold have passed. A touch made earlier
            // stays recorded and takes effect at this point.
            if (_waitDelay < DEFAULT_WAIT_DELAY)
            {
                if (_waitDelay <= 0f || isBgTouched)
                {
                    slideUp.isExecute = true;
                    _waitDelay = -1f;
                }
            }
        }
    }
}
