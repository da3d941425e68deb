/*
 * Shows a mail popup that announces the activity's default house with a title, body text and key
 * image. Content is filled and the closed-activity event is registered only if the period is
 * Started when the show animation begins. The popup otherwise closes itself after showing. Closing
 * it with the button records the house key, hides the popup and opens the house brief popup.
 * Closing it through the event does neither. The hide animation's end unregisters the event and
 * drops cached state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class TimeLimitedDecorActivityOpenMailUI : PopupPanel
{
    [SerializeField]
    private RawImage _imageMailKey;
    [SerializeField]
    private Text _textMailContent;
    [SerializeField]
    private Text _textMailTitle;

    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor);
            }
            return _controller;
        }
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public static void OpenView()
    {
        PopupPanelAnimInfo popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityOpenMailUI));
        if (popupPanelAnimInfo != null)
        {
            PopupPanelManager.Current.ShowBox(popupPanelAnimInfo);
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public void CloseView(bool isManualClose)
    {
        // A second close during the hide animation is ignored, so the key is not recorded twice.
        if (!IsHiding())
        {
            PopupPanelAnimInfo popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityOpenMailUI));
            if (popupPanelAnimInfo != null)
            {
                // Only a player-initiated close records the house key. The comment below gives the
                // reason.
                if (isManualClose)
                {
                    // 记录邮件已读需要切换房间来更新最新的邮件已读事件
                    if (controller != null)
                    {
                        TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
                        if (defaultHouseInfo != null)
                        {
                            TimeLimitedDecorHouseUserDataModel houseDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
                            houseDataModel.GotHouseKey(defaultHouseInfo);
                        }
                    }
                }

                HidePopupPanel(popupPanelAnimInfo);
                // The brief popup is opened after this one starts hiding, and only on a manual
                // close.
                if (isManualClose)
                {
                    TimeLimitedDecorActivityHouseBriefUI.OpenView();
                }
            }
        }
    }

    public void OnButtonGetKeyClick()
    {
        CloseView(true);
    }

    // 刷新界面
    void RefreshView()
    {
        if (controller != null)
        {
            TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
            if (defaultHouseInfo != null)
            {
                _textMailTitle.text = LangConfig.Current.GetLangByKey(defaultHouseInfo.config.houseUnlockEmailTitleKey);
                _textMailContent.text = LangConfig.Current.GetLangByKey(defaultHouseInfo.config.houseUnlockEmailContentKey);
                // The body text's height is set to its preferred height and it is moved back to
                // the anchor, so text of any length starts at the top.
                _textMailContent.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _textMailContent.preferredHeight);
                _textMailContent.rectTransform.anchoredPosition = Vector2.zero;

                string context_path = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/{0}.png", defaultHouseInfo.config.mailKeyImageName);
                // No tag is given, so ClearView only detaches this texture and does not unload it.
                var tex = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(context_path);
                if (tex != null)
                {
                    _imageMailKey.texture = tex;
                }
                else
                {
                    MTDebug.LogError("[限时装饰] 加载钥匙图片失败, 路径:" + context_path);
                }
            }
        }
    }


    private void RegisterEvents()
    {
        // Unregistering first prevents a double subscription if the show animation restarts.
        UnregisterEvents();

        QuabeRex.EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void OnActivityClosed()
    {
        // The close is not manual, so no key is recorded and the brief popup does not follow.
        CloseView(false);
    }


    // 清除界面
    void ClearView()
    {
        UnregisterEvents();

        _controller = null;
        _imageMailKey.texture = null;
    }


    /************ 界面动画状态回调 ************/
    /// <summary>
    /// 打开动画开始回调方法
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Tracking, content and event registration happen only while the activity is running;
        // otherwise OnShowEffectDone closes the popup.
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
            if (defaultHouseInfo != null)
            {
                Tracker.Instance.TrackMedonOpenMailUI(controller.GetConfig().Id,defaultHouseInfo.config.houseId);
            }
            RefreshView();

            RegisterEvents();
        }
    }

    /// <summary>
    /// 打开动画完成回调方法
    /// </summary>
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (controller == null || controller.GetPeriod() != ActivityPeriod.Started)
        {
            CloseView(false);
        }
    }

    /// <summary>
    /// 关闭动画开始回调方法
    /// </summary>
    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
    }

    /// <summary>
    /// 关闭动画完成回调方法
    /// </summary>
    protected override void OnHideEffectDone()
    {
        // Cleanup runs before the base hide callback completes.
        ClearView();
        base.OnHideEffectDone();
    }

    /// <summary>
    /// 是否响应返回按键(按返回按键关闭UI)
    /// </summary>
    public override bool CanEscape()
    {
        // The back key is ignored, so the mail closes only via its button or the activity-closed
        // event.
        return false;
    }
}
