/*
 * Shows the spring-sale water reward popup: it slides its content down, holds it, then slides it
 * up and asks the popup manager to hide it. The displayed water count starts one below the stored
 * count and later switches to the full value. Background or overlay taps only set a flag, and
 * Update reads it once the hold timer is running. When hiding completes, the reward controller is
 * moved on to the juicer reward step.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;

public class SpringLevelReward : PopupPanel {

    private const string ANIM_NAME_STILL = "still";
    private const string ANIM_NAME_DROP = "strike";

    private bool _isBgTouched = false;

    private float _waitDelay = 0;
    private CurveTemplate _slideDown;
    private CurveTemplate _slideUp;

    [SerializeField] Text _num;
    [SerializeField] SkeletonGraphic _drop;
    int waterCount;

    float _delayChangeWaterCount = 2.1f;

    private void InitCurve()
    {
        // For example, an orthographic size of 5 gives 5 * 100 + 250 = 750 units of vertical
        // travel for both curves.
        float distance = Camera.main.orthographicSize * 100 + 250;  // 大于半屏幕+图片的宽度就可以了

        _slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        _slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");

        _slideDown.info.duration = 0.85f;
        _slideUp.info.duration = 0.5f;
        _slideDown.info.distanceY = distance;
        _slideUp.info.distanceY = distance;
        _slideDown.target = mainContent;
        _slideUp.target = mainContent;

        _slideDown.endCallBack = delegate
        {
            // Starting the hold here means the timer in Update only runs after the slide-down has
            // finished.
            _waitDelay = 1.8f;
        };
        _slideUp.endCallBack = delegate
        {
            PopupPanelManager.Current.HideSpringSaleLevelReward(this);
        };
    }
    protected override void Awake()
    {
        base.Awake();
        InitCurve();
        EventTriggerListener.Get(gameObject).onClick = OnPanelClick;
        // A negative value keeps Update's hold branch idle until the slide-down callback sets a
        // positive delay.
        _waitDelay = -1;
    }

    //点击除了panel以外的其它位置都移除
    private void OnPanelClick(GameObject obj)
    {
        // The flag takes effect only once the hold timer runs, so a tap during the slide-down
        // closes the popup on the first frame after the slide-down ends.
        _isBgTouched = true;
    }

    public override void BoxOverlayClick()
    {
        _isBgTouched = true;
    }

    /// <summary>
    /// Returns NONE for every show type, so movement comes from the two curves.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {

        return PopupEffectType.NONE;
    }

    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/Activity/SpringSale/Sounds/Watering_Can_Drip.wav", 0.95f, 1, false);

    }

    protected override void PlayHideEffectSound()
    {}

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _slideDown.isExecute = true;

        waterCount = Singleton<GameManager>.Instance.User.GetDataModel<SpringTreeDataModel>().waterCount;
        // Shows the count minus one, so the later switch to waterCount reads as one drop being
        // added.
        _num.text = (waterCount - 1).ToString();

        SpineUtil.PlayAnim(_drop, ANIM_NAME_STILL, false);
        SpineUtil.AddAnim(_drop, ANIM_NAME_DROP, false, 1);
        SpineUtil.AddAnim(_drop, ANIM_NAME_STILL, false, 0);
    }


    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        RewardPanelController.current.Excute(RewardPanelController.ExcuteStatues.ShowingJuicerReward);
    }

    void Update()
    {
        if (_delayChangeWaterCount>0)
        {
            // Counts down from 2.1 seconds from the first Update, then shows the full count once.
            _delayChangeWaterCount -= Time.deltaTime;
            if (_delayChangeWaterCount<=0)
            {
                _num.text = waterCount.ToString();
            }
        }

        if (_waitDelay > 0)
        {
            _waitDelay -= Time.deltaTime;
            // The popup closes when the 1.8 second hold runs out or after a tap, whichever comes
            // first.
            if (_waitDelay <= 0 || _isBgTouched)
            {
                // Sets the full count again in case the popup closes before the 2.1 second switch.
                _num.text = waterCount.ToString();
                _slideUp.isExecute = true;
                _waitDelay = -1;
            }
        }
    }
}
