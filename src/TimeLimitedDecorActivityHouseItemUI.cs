/*
 * Implements one house entry in the scrolling house list. BindData caches the house, controller
 * and user model and decides whether the house belongs to the running activity. It then refreshes
 * the name, countdown, progress bar, mood image and marks. The progress bar animates from the last
 * displayed count to the current count for the last visited house. Clicking enters the house,
 * queues a download of missing bundles first, or shows a prompt if the house is locked. Clear and
 * OnDestroy release the loaded texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TimeLimitedDecorActivityHouseItemUI : LoopListItemBase
{
    [SerializeField]
    private Text _textHouseName;
    [SerializeField]
    private RawImage _imageHouse;
    [SerializeField]
    private Image _imageProgress;
    [SerializeField]
    private GameObject _failureMark;
    [SerializeField]
    private GameObject _completeMark;
    [SerializeField]
    private TimeText _textActivityCountdown;
    [SerializeField]
    private GameObject _objActivityCountdownRoot;
    [SerializeField]
    private GameObject _newHouseMark;

    /// <summary>
    /// True between BindData and Clear; while false, Update disables the component.
    /// </summary>
    private bool _bindedData;
    private TimeLimitedDecorHouseInfo _houseInfo;
    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityUserModel _userModel;   // 低频使用的数据模型，存储服务器下发的活动数据（刷新方式：开启房间、关闭房间、开启活动、关闭活动）
    /// <summary>
    /// True only when the activity is started, not closed, and includes this house. It controls the
    /// countdown, the failure mark and whether Update keeps running.
    /// </summary>
    private bool _isGoingOnActivityHouse;
    public TimeLimitedDecorHouseInfo houseInfo
    {
        get { return _houseInfo; }
    }
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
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
    /// 绑定数据，刷新列表显示
    /// </summary>
    /// <param name="houseInfo">房间数据</param>
    public void BindData(TimeLimitedDecorHouseInfo houseInfo)
    {
        _bindedData = true;
        enabled = true;
        _houseInfo = houseInfo;
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor);
        _userModel = _controller == null ? null : _controller.GetUserModel<TimeLimitedDecorActivityUserModel>();
        _isGoingOnActivityHouse = _userModel != null && !_userModel.isClosed && _controller != null
            && _controller.GetPeriod() == ActivityPeriod.Started && _controller.IsHouseOfActivity(houseInfo.config.houseId);
        RefreshHouseText();
        RefreshHouseProgress();
        RefreshHouseImage();
        RefreshFailureMark();
        RefreshNewHouseMark();
        
        // This must run after the refreshes, because it overwrites the bar's fill value set by
        // RefreshHouseProgress when an animation starts.
        TryPlayProgressAnim();
    }

    private void RefreshNewHouseMark()
    {
        // The new mark shows on an open house that still has objects to unlock.
        _newHouseMark.SetActive(houseInfo.isOpen && !houseInfo.UnlockedAllObjs());
    }

    // 刷新文本信息(与数据绑定的)
    private void RefreshHouseText()
    {
        _textHouseName.text = LangConfig.Current.GetLangByKey(_houseInfo.config.houseNameKey);
        _objActivityCountdownRoot.SetActive(_isGoingOnActivityHouse);
        if (_isGoingOnActivityHouse)
        {
            _textActivityCountdown.SetTime(_userModel.timeLeftForDisplay);
        }
    }

    // 刷新完成度(与数据绑定的)
    private void RefreshHouseProgress()
    {
        // This is float division: 3 of 12 objects unlocked gives a fill of 0.25. A total of zero
        // yields NaN or infinity rather than an exception.
        float barValue = (float)_houseInfo.UnlockedObjCount() / _houseInfo.TotalObjCount();
        _imageProgress.fillAmount = barValue;
    }

    // 刷新气氛图片
    private void RefreshHouseImage()
    {
        // load mood context texture
        string context_path = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/{0}.png", _houseInfo.config.houseMoodImageName);
        houseMoodTextureAssetTag = "TimeLimitedDecorActivityHouseItemUI_" + _houseInfo.config.houseId;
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

    void RefreshFailureMark()
    {
        // A house counts as failed when it is not in the running activity and is not fully
        // unlocked. A failed house is greyed to half brightness, while a completed house shows the
        // complete mark instead.
        bool isFailure = !_isGoingOnActivityHouse && !_houseInfo.UnlockedAllObjs();
        _failureMark.SetActive(isFailure);
        _completeMark.SetActive(_houseInfo.UnlockedAllObjs());
        _imageHouse.color = isFailure ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
    }

    public override bool ItemWithData(object data)
    {
        // Matching is by reference, so only the exact bound house instance matches; an equal copy
        // does not.
        return data != null && (object)_houseInfo == data;
    }

    public override void Clear()
    {
        QuabeRex.Singleton<AssetBundleManager>.Instance.UnloadAssetsByTag(houseMoodTextureAssetTag + _houseInfo.config.houseId);
        _houseInfo = null;
        _controller = null;
        _bindedData = false;
        enabled = false;
        _imageHouse.texture = null;
        // Clear disables the item and drops its data so a recycled item does nothing until it is
        // bound again.
        UnloadMoodTextureAsset();
    }

    /// <summary>
    /// Replaced with a per-house tag in RefreshHouseImage and emptied after unloading.
    /// </summary>
    private string houseMoodTextureAssetTag = "TimeLimitedDecorActivityHouseBriefUI";

    void OnDestroy()
    {
        UnloadMoodTextureAsset();
    }

    void UnloadMoodTextureAsset()
    {
        if (!string.IsNullOrEmpty(houseMoodTextureAssetTag) && QuabeRex.Singleton<AssetBundleManager>.Instance != null)
        {
            QuabeRex.Singleton<AssetBundleManager>.Instance.UnloadAssetsByTag(houseMoodTextureAssetTag);
            houseMoodTextureAssetTag = string.Empty;
        }
    }


    /************ 按钮回调 ************/
    public void OnButtonEnterClick()
    {
        int TutorialId = 19;
        QuabeRex.Singleton<GameManager>.Instance.User.AddCompletedTutorialId(TutorialId);
        // The progress percentage is floored and clamped: 7 of 9 objects gives 77.
        Tracker.Instance.TrackMedonMultiHouseUI((int)TrackType.Click,
            houseInfo.config.houseId,
            Mathf.Clamp(Mathf.FloorToInt(100.0f*houseInfo.UnlockedObjCount()/houseInfo.TotalObjCount()),0,100),
            (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor));
        // Entry is allowed for an open house or a fully unlocked one; any other house shows a
        // prompt instead.
        if (houseInfo.isOpen || _houseInfo.UnlockedAllObjs())
        {
            // 资源校验
            var mapType = (MapType)Enum.Parse(typeof(MapType), houseInfo.config.houseId, true);
            List<string> assetNameList = new List<string>(AreaConfig.GetAllNeedRoomAbs(mapType));
            assetNameList.Add("timelimiteddecoractivitycommon.ab");
            var abList = assetNameList.ToArray();
            // When any required bundle is missing, they are downloaded with top priority and the
            // scene is not entered on this click.
            if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, abList))
            {
                PopupPanelManager.Current.ShowResourcesDownloadBox();
                QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, abList);
                QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, abList);
            }
            else
            {
                TimeLimitedDecorHouseUserDataModel.EnterHouseScene(houseInfo, EnterTLDActivityHouseSource.MultiHouseUI);
            }
        }
        else
        {
            // The prompt is placed 40 units below the house image, in the UI manager's local
            // space.
            float promptYPos = QuabeRex.Singleton<UIManager>.Instance.transform.InverseTransformPoint(_imageHouse.transform.position).y;
            promptYPos -= 40;
            PromptInfo.Current.ShowPrompt(LangConfig.Current.GetLangByKey("Medon_MultiScene_EnterFeedback"), 1.5f, promptYPos);
        }
    }

    void Update()
    {
        // Items that are unbound or not in the running activity switch themselves off, so only the
        // live countdown keeps ticking.
        if (!_bindedData || !_isGoingOnActivityHouse)
        {
            enabled = false;
            return;
        }

        if (_isGoingOnActivityHouse && _userModel != null)
        {
            _textActivityCountdown.SetTime(_userModel.timeLeftForDisplay);
        }
    }

    /************ 块元素完成度增加动画 ************/
    private void TryPlayProgressAnim()
    {
        if (gameObject.activeInHierarchy)
        {
            // 播放房间完成度增加动画
            if (houseInfo.config.houseId.Equals(houseDataModel.lastVisitedHouseId) && houseInfo.lastDisplayObjCount != houseInfo.UnlockedObjCount())
            {
                float from = (float)houseInfo.lastDisplayObjCount / houseInfo.TotalObjCount();      // 播动画的起始值
                float to = (float)houseInfo.UnlockedObjCount() / houseInfo.TotalObjCount();         // 播动画的结束值
                if (to > from)
                {
                    StartCoroutine(PlayProgressAnimCoroutine(from, to));
                }
            }

            // 这里可以保证lastDisplayObjCount数值与数据模型相同，避免开关房间导致的进度条异常(断网重连需要，因为开房会同步数据，状态也会更新，但是没有播动画)
            // 注意该代码需要放在刷新列表项算法的后面，否则可能导致进度条不正常播放增加动画
            houseInfo.lastDisplayObjCount = houseInfo.UnlockedObjCount();
        }
    }

    private IEnumerator PlayProgressAnimCoroutine(float from, float to)
    {
        _imageProgress.fillAmount = from;
        // The bar holds at the old value for 0.7 s, then fills at 1.5 s per full bar: going from
        // 0.25 to 0.5 takes 0.375 s.
        yield return new WaitForSeconds(0.7f);
        float duration = (to - from) * 1.5f;
        float t = 0;
        float startTimestamp = Time.time;
        // On the final pass t exceeds 1 and Lerp clamps the value, so the bar ends exactly at to.
        while (t <= 1)
        {
            float elapse = Time.time - startTimestamp;
            t = elapse / duration;
            _imageProgress.fillAmount = Mathf.Lerp(from, to, t);
            yield return null;
        }
    }
}
