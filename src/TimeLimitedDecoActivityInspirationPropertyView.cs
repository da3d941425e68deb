/*
 * Shows the activity's inspiration count in the shared property HUD and plays a "+delta" animation
 * when inspiration is gained. UpdateView reads the house data model's inspiration and subtracts
 * every DelayInfo amount whose Check() is false, so the amount registered through AddDelayInfo by
 * the gain animation is kept out of the shown number while that entry is unchecked. Clicking the
 * view opens the add-inspiration popup unless a tutorial is running or the environment is in edit
 * mode.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 限时装饰灵感属性
/// </summary>
public sealed class TimeLimitedDecoActivityInspirationPropertyView : CommonPropertyView<int> {

    [SerializeField]
    private Text _textInpirationCount;              // 灵感数值
    
    [SerializeField]
    private Text _textAddInpirationCount;           // 灵感增加数

    [SerializeField]
    private Animator _animAddInpiration;         // 灵感增加动画

    #region MODEL
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    private TimeLimitedDecorHouseUserDataModel houseDataModel {
        get {
            if(_houseDataModel == null)
            {
                _houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }
    #endregion

    WaitForSeconds _playAddInspirationAnimWaitTime;                // 播放灵感增加动画的等待时间(固定值)
    #region Lifecycle

    protected override void Awake () {
        base.Awake();
    }

    protected override void OnDestroy () {
        base.OnDestroy();
    }

    private void OnEnable()
    {
        // Hides the gain animation whenever the view is enabled so a re-enabled view does not show
        // a leftover animation.
        _animAddInpiration.gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放灵感增加的HUD动画
    /// </summary>
    /// <param name="delta"></param>
    public void PlayAddInspirationAnim(int delta)
    {
        StartCoroutine(PlayAddInspirationAnimCoroutine(delta));
    }

    // 播放灵感增加的HUD动画的协程
    IEnumerator PlayAddInspirationAnimCoroutine(int delta)
    {
        float animDuration = 2.5f;

        // Registers delta with a 2.5-second delay so UpdateView subtracts it while its Check() is
        // false.
        AddDelayInfo(animDuration, delta, false, false);

        _textAddInpirationCount.text = "+" + delta;

        // 播放动画
        _animAddInpiration.gameObject.SetActive(false);
        // Turning the object off and on restarts the Animator from its default state even if a
        // previous gain is still showing.
        _animAddInpiration.gameObject.SetActive(true);

        if(_playAddInspirationAnimWaitTime == null)
        {
            // Created once and reused; this is valid because animDuration is always the fixed 2.5
            // seconds.
            _playAddInspirationAnimWaitTime = new WaitForSeconds(animDuration);
        }

        yield return _playAddInspirationAnimWaitTime;

        _animAddInpiration.gameObject.SetActive(false);
    }
    #endregion

    #region Property view
    public override void UpdateView()
    {
        if(houseDataModel == null)
        {
            return;
        }
        
        int curInpiration = houseDataModel.inspiration;    // 当前实际灵感值
        foreach (var info in DelayInfo)
        {
            // Example: inspiration 120 with one unchecked entry of 20 shows 100; if pending
            // entries exceed the real value, the clamp below shows 0.
            if (!info.Check())
                curInpiration -= info.Value;
        }

        curInpiration = Mathf.Max(0, curInpiration);    // 兼容负数灵感
        _textInpirationCount.text = curInpiration.ToString();
    }

    public override string GetPropertyKey()
    {
        return "TLDActivity.Inspiration";
    }

    public override CommonPropertyViewType GetPropertyViewType()
    {
        return CommonPropertyViewType.TimeLimitedDecorActivityInspiration;
    }
    #endregion

    #region Click
    public void OnClickPropertyView()
    {
        // A click during a running tutorial only stops that tutorial.
        if(TutorialManager.Current != null && TutorialManager.Current.Tutorial != null)
        {
            TutorialManager.Current.Tutorial.Stop();
            return;
        }
        
        if(HopEnvController.Current.Status == HopEnvStatus.Editer)
        {
            return;
        }

        TimeLimitedDecorActivityAddInspirationPromptUI.OpenView();
    }
    #endregion
}
