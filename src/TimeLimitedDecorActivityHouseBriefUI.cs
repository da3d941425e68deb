/*
 * Shows a popup briefing for the activity's default house: its name, description, remaining time
 * and mood image. Opening goes through PopupPanelManager. Content is filled and the
 * closed-activity event is registered only when the show animation starts while the activity
 * period is Started. Otherwise the panel closes itself when that animation finishes. When the hide
 * animation finishes, the event is unregistered, the cached references are dropped and the image
 * asset is unloaded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class TimeLimitedDecorActivityHouseBriefUI : PopupPanel
{
    [SerializeField]
    private Text _textHouseName;
    [SerializeField]
    private TimeText _textActivityCountdown;
    [SerializeField]
    private Text _textActivityDesc;
    [SerializeField]
    private RawImage _imageHouse;

    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    /// <summary>
    /// Resolved lazily and cached until ClearView resets it, so the lookup reruns each time the
    /// popup is shown again.
    /// </summary>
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

    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public static void OpenView()
    {
        // Nothing is shown if PopupPanelManager returns no anim info for this panel type.
        PopupPanelAnimInfo popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityHouseBriefUI));
        if (popupPanelAnimInfo != null)
        {
            PopupPanelManager.Current.ShowBox(popupPanelAnimInfo);
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public void CloseView()
    {
        // Guards against starting a second hide while one is already playing, for example when the
        // close event and a button click coincide.
        if (!IsHiding())
        {
            PopupPanelAnimInfo popupPanelAnimInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityHouseBriefUI));
            if (popupPanelAnimInfo != null)
            {
                HidePopupPanel(popupPanelAnimInfo);
            }
        }
    }

    public void OnButtonGoToHouseClick()
    {
        // The scene is entered only when the config lists at least one unlocked house, and the
        // first entry is used. The popup closes in either case.
        if (controller.GetConfig().UnlockHouseIds != null && controller.GetConfig().UnlockHouseIds.Length > 0)
        {
            Tracker.Instance.TrackMedonHouseBriefUI( (int)TrackType.Click, controller.GetConfig().Id,controller.GetDefaultHouseInfo().config.houseId);
            // 直接进入对应的房间场景
            TimeLimitedDecorHouseUserDataModel.EnterHouseScene(controller.GetConfig().UnlockHouseIds[0], EnterTLDActivityHouseSource.HouseBrief);
        }
        CloseView();
    }


    // 刷新界面
    void RefreshView()
    {
        if (controller != null)
        {
            TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
            if (defaultHouseInfo != null)
            {
                _textHouseName.text = LangConfig.Current.GetLangByKey(defaultHouseInfo.config.houseNameKey);
                _textActivityDesc.text = LangConfig.Current.GetLangByKey(defaultHouseInfo.config.houseDescKey);
                _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);

                // load mood context texture
                string context_path = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/{0}.png", defaultHouseInfo.config.houseMoodImageName);
                // The tag is keyed by house id so UnloadMoodTextureAsset releases exactly this
                // texture.
                houseMoodTextureAssetTag = "TimeLimitedDecorActivityHouseBriefUI_" + defaultHouseInfo.config.houseId;
                var tex = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(context_path, houseMoodTextureAssetTag);
                if (tex != null)
                {
                    _imageHouse.texture = tex;
                }
                else
                {
                    MTDebug.LogError("[限时装饰] 加载房间气氛图失败，图片路径:" + context_path);
                }
            }
        }
    }

    private void RegisterEvents()
    {
        // Unregistering first keeps OnActivityClosed from being subscribed twice if the show
        // animation starts again.
        UnregisterEvents();

        QuabeRex.EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void OnActivityClosed()
    {
        CloseView();
    }

    // 清除界面
    void ClearView()
    {
        // Cleared here as well as in OnDestroy, so a hidden popup no longer reacts to the event
        // closing.
        UnregisterEvents();

        _houseDataModel = null;
        _controller = null;
        _imageHouse.texture = null;
        UnloadMoodTextureAsset();
    }

    /// <summary>
    /// Empty means nothing is loaded under a tag, and UnloadMoodTextureAsset then does nothing.
    /// </summary>
    private string houseMoodTextureAssetTag = string.Empty;

    void UnloadMoodTextureAsset()
    {
        // The manager check lets this run during teardown. Resetting the tag afterward makes a
        // second call, from ClearView and then OnDestroy, a no-op.
        if (!string.IsNullOrEmpty(houseMoodTextureAssetTag) && QuabeRex.Singleton<AssetBundleManager>.Instance != null)
        {
            QuabeRex.Singleton<AssetBundleManager>.Instance.UnloadAssetsByTag(houseMoodTextureAssetTag);
            houseMoodTextureAssetTag = string.Empty;
        }
    }

    protected override void OnDestroy()
    {
        UnregisterEvents();
        UnloadMoodTextureAsset();
        base.OnDestroy();
    }


    void Update()
    {
        // The countdown is updated every frame only while no show or hide animation is playing.
        // Note that the condition tests houseDataModel but the value is read from controller.
        if (!IsShowingOrHiding() && houseDataModel != null)
        {
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }

    /************ 界面动画状态回调 ************/
    /// <summary>
    /// 打开动画开始回调方法
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Tracking, content and event registration happen only for a running activity.
        // OnShowEffectDone closes the popup in the other cases.
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
            if (defaultHouseInfo != null)
            {
                Tracker.Instance.TrackMedonHouseBriefUI((int)TrackType.Show, controller.GetConfig().Id, defaultHouseInfo.config.houseId);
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
            CloseView();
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
        // Cleanup runs before the base callback, while the panel's references are still valid.
        ClearView();
        base.OnHideEffectDone();
    }

    /// <summary>
    /// 是否响应返回按键(按返回按键关闭UI)
    /// </summary>
    public override bool CanEscape()
    {
        // Returning false means the back key does not close this popup; it closes only through its
        // own buttons or the activity-closed event.
        return false;
    }
}
