/*
 * Entry button for the time-limited decor activity. A click takes the player straight into the
 * first unlocked house rather than an activity page, and the button can play a "+delta"
 * inspiration gain animation. It supplies the activity type, user model and time label to the
 * ActivityEntry base and suppresses the base pre-open popup. The last awakened instance is exposed
 * through a static Instance that OnDestroy clears.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 限时装饰活动入口
/// </summary>
public class TimeLimitedDecorActivityEntry : ActivityEntry {

    #region INSTANCE
    /// <summary>
    /// The instance.
    /// </summary>
    public static TimeLimitedDecorActivityEntry Instance { get; private set; }
    #endregion

    #region ACTIVITY
    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }

    private TimeLimitedDecorActivityUserModel _userModel;

    private TimeLimitedDecorActivityUserModel userModel
    {
        get
        {
            if (controller != null)
            {
                // Fetched again on every read while a controller exists; without one, the last
                // fetched model, possibly null, is returned.
                _userModel = controller.GetUserModel<TimeLimitedDecorActivityUserModel>();
            }
            return _userModel;
        }
    }
    #endregion

    [SerializeField]
    private Transform _addInspirationAnimTrans;     // 获得灵感时的动画父Transform
    [SerializeField]
    private Text _textAddInspiration;               // 获得灵感时的动画的文本
    [SerializeField]
    private Text _timeLabel;

    WaitForSeconds _waitAnim;

    #region Lifecycle
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
    #endregion

    #region Click
    public override void OnClick()
    {
        // Clicks are ignored unless the entry is in the Stay state.
        if (state != State.Stay)
        {
            return;
        }

        base.OnClick();

        // 跳转到对应的房间 而不是直接进入活动页面
        if (controller != null && userModel != null && controller.GetPeriod() == ActivityPeriod.Started && controller.GetConfig().UnlockHouseIds != null && controller.GetConfig().UnlockHouseIds.Length > 0)
        {
            // Only the first id of UnlockHouseIds is used; a null or empty list, or a period other
            // than Started, leaves the click with only the base handling.
            string houseId = controller.GetConfig().UnlockHouseIds[0];
            TimeLimitedDecorHouseUserDataModel.EnterHouseScene(houseId, EnterTLDActivityHouseSource.ActivityEntry);
            return;
        }
    }

    protected override void ShowPreOpenPopup()
    {
        return;
    }
    #endregion

    #region override
    public override ActivityType GetActivityType()
    {
        return ActivityType.TimeLimitedDecor;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return userModel;
    }

    protected override Text GetTimeLabel()
    {
        return _timeLabel;
    }
    #endregion

    void OnDestroy()
    {
        Instance = null;
    }

    #region 灵感
    public void PlayAddInspirationAnim(int delta)
    {
        StartCoroutine(HideAddInspirationAnimCoroutine(delta));
    }


    IEnumerator HideAddInspirationAnimCoroutine(int delta)
    {
        // Resets the animation's position before it is replayed.
        _addInspirationAnimTrans.localPosition = Vector3.zero;      // 重置

        float animDuration = 1.9f;

        TimeLimitedDecoActivityInspirationPropertyView propertyView = UserInfo.Current.currShowingStarPropertyView as TimeLimitedDecoActivityInspirationPropertyView;
        if (propertyView != null)
        {
            // 显示灵感时同步显示增加的灵感数
            propertyView.AddDelayInfo(animDuration, delta, false, false);
        }

        _textAddInspiration.text = "+" + delta.ToString();

        _addInspirationAnimTrans.gameObject.SetActive(false);
        // Off then on restarts the animation even if a previous gain is still showing.
        _addInspirationAnimTrans.gameObject.SetActive(true);

        if (_waitAnim == null) {
            _waitAnim = new WaitForSeconds(animDuration);
        }

        yield return _waitAnim;

        _addInspirationAnimTrans.gameObject.SetActive(false);
    }
    #endregion
}
