/*
 * Popup shown when the time-limited decor activity ends. It displays the default house's mood
 * image, and on confirm it closes itself and leaves the house scene. RefreshView loads the texture
 * under a per-house asset tag when the show effect starts, and ClearView drops the cached
 * controller, the texture and the tagged assets when the hide effect finishes. The tag field is
 * the state shared between loading and unloading, and OnDestroy also unloads by it if the panel is
 * destroyed first.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// 限时装饰活动关闭公布窗口
/// </summary>
public class TimeLimitedDecoActivityEndPromptUI : PopupPanel
{
    [SerializeField]
    private RawImage _imageHouse;

    #region Controller
    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityController controller {
        get {
            if(_controller == null)
            {
                // Cached after the first non-null result; ClearView resets it so a later opening
                // fetches the controller again.
                _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }
    #endregion

    /// <summary>
    /// Asset tag of the loaded mood texture; empty means there is nothing for
    /// UnloadMoodTextureAsset to release.
    /// </summary>
    private string houseMoodTextureAssetTag = string.Empty;

    #region Click
    /// <summary>
    /// 打开窗口 注意不要存起来ui对象 可能会被Destory掉
    /// </summary>
    public static void OpenView()
    {
        PopupPanelAnimInfo animInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecoActivityEndPromptUI));
        if (animInfo == null)
        {
            return;
        }

        PopupPanelManager.Current.ShowBox(animInfo);
    }

    public void CloseView()
    {
        // A second close request during the hide effect is ignored.
        if (IsHiding())
        {
            return;
        }

        PopupPanelAnimInfo animInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecoActivityEndPromptUI));
        if (animInfo != null)
        {
            HidePopupPanel(animInfo);
        }
    }

    public void OnButtonConfirmClick()
    {
        CloseView();
        // Passes false here, where the map UI's home button passes whether the house was entered
        // from the multi-house UI.
        TimeLimitedDecorHouseUserDataModel.ExitHouseScene(false);
    }
    #endregion

    #region VIEW
    private void RefreshView()
    {
        if(controller != null)
        {   
            // 默认房间
            TimeLimitedDecorHouseInfo defaultHouseInfo = controller.GetDefaultHouseInfo();
            if(defaultHouseInfo != null)
            {
                // 气氛图
                string moodPngImagePath = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/{0}.png", defaultHouseInfo.config.houseMoodImageName);

                // The tag carries the house id, e.g. house "H1" gives
                // "TimeLimitedDecoActivityEndPromptUI_H1", and UnloadAssetsByTag later releases
                // the texture by this name.
                houseMoodTextureAssetTag = "TimeLimitedDecoActivityEndPromptUI_" + defaultHouseInfo.config.houseId;
                Texture texture = Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(moodPngImagePath, houseMoodTextureAssetTag);

                if(texture != null)
                {
                    _imageHouse.texture = texture;
                    // Full colour once every object of the house is unlocked, otherwise a
                    // half-brightness grey tint (0.5 on RGB, alpha 1).
                    _imageHouse.color = defaultHouseInfo.UnlockedAllObjs() ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
                } else {
                    MTDebug.LogError(string.Format("[限时装饰] 加载房间气氛图失败，图片路径:{0}", moodPngImagePath));
                }
            }
        }
    }

    private void ClearView()
    {
        _controller = null;
        _imageHouse.texture = null;
        UnloadMoodTextureAsset();
    }

    private void UnloadMoodTextureAsset()
    {
        // Skipped when no tag is stored or the AssetBundleManager singleton is gone; clearing the
        // tag afterwards keeps ClearView and a later OnDestroy from unloading the same tag twice.
        if(!string.IsNullOrEmpty(houseMoodTextureAssetTag) && Singleton<AssetBundleManager>.Instance != null)
        {
            Singleton<AssetBundleManager>.Instance.UnloadAssetsByTag(houseMoodTextureAssetTag, true);
            houseMoodTextureAssetTag = string.Empty;
        }
    }

    protected override void OnDestroy()
    {
        UnloadMoodTextureAsset();
        base.OnDestroy();
    }
    #endregion

    #region PopupPanel
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        RefreshView();
    }

    protected override void OnHideEffectDone()
    {
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        return false;
    }
    #endregion
}
