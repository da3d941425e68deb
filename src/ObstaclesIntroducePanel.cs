/*
 * Shows obstacle tutorial videos one at a time from a queue passed in the popup data, then starts
 * the level after the last one. Each show dequeues one entry, slides the content down and plays
 * its video. The continue button stays locked for a forced watch time counted down in Update,
 * unless the activity user model shows this tutorial was already seen. Continuing slides the
 * content up and hides the panel, and hiding re-shows the panel with the same queue while entries
 * remain. Show and continue events are tracked for beach and Halloween activity levels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Video;
using System.Collections.Generic;

public class ObstaclesIntroducePanel : PopupPanel
{
    [SerializeField]
    private Button _continueButton;

    [SerializeField]
    private VideoPlayer _videoPlayer;

    private Queue<ObstaclePopupParams> _popupParams;

    private bool _videoPlaying = false;

    private CurveTemplate _slideDown;
    private CurveTemplate _slideUp;
    private float _extraY;

    /// <summary>
    /// Countdown in seconds for the locked continue button; any positive value keeps the button
    /// disabled in Update, and zero means no wait.
    /// </summary>
    private double _vidioLength;

    private LevelVideoTutorialConfig.Item _itemConfig;

    [SerializeField]
    private UITextLanguage _des;

    [SerializeField]
    CharacterUISpine characterSpine;

    /// <summary>
    /// Tracking type sent with each event: "0" while the timed wait applies, "1" once
    /// EnableContinue has skipped it.
    /// </summary>
    private string _trackType = "0";
    public class ObstaclePopupParams
    {
        public string url;
        public LevelVideoTutorialConfig.Item itemConfig;
        public string initSkinId;
    }
    #region 修改声效
    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound()
    {
    }
    #endregion
    #region 改关闭效果为直接loading

    /// <summary>
    /// No built-in popup effect is used for any way type; the panel moves itself with the slide
    /// curves set up in OnShowEffectStart.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    #endregion

    private void EnableContinue()
    {
        _continueButton.interactable = true;
        _trackType = "1";
        // Zero stops Update from touching the button again.
        _vidioLength = 0;
    }
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _continueButton.interactable = false;
        // The slide distance scales with the camera size, e.g. an orthographic size of 5 gives 5 *
        // 100 + 580 = 1080.
        _extraY = Camera.main.orthographicSize * 100f + 580;
        _slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        _slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        _slideDown.info.delay = 0.0f;
        _slideDown.info.duration = 0.85f;
        _slideUp.info.duration = 0.5f;

        _slideDown.info.distanceY = _extraY;
        _slideUp.info.distanceY = _extraY;
        _slideDown.target = mainContent;
        _slideUp.target = mainContent;

        // A positive placeholder that keeps the button locked until the slide-down ends and the
        // configured force-show time replaces it.
        _vidioLength = 8.0f;
        _videoPlayer.errorReceived += (VideoPlayer source, string message) =>
        {   
            //视频错误是仍旧可以关闭界面  
            _continueButton.interactable = true;
            _vidioLength = 0;
        };
        _videoPlayer.source = VideoSource.Url;

        _popupParams = _popupPanelAnimInfo.data as Queue<ObstaclePopupParams>;
        ObstaclePopupParams param = _popupParams.Dequeue();

        _videoPlayer.url = param.url;

        _slideDown.isExecute = true;
        _itemConfig = param.itemConfig;

        //新手引导视频内展示红豆
        characterSpine.initSkinId = param.initSkinId;
        characterSpine.gameObject.SetActive(true);

        _trackType = "0";

        BeachActivityController controller = ActivityManager.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent);
        HalloweenActivityController controller2 = ActivityManager.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel() && controller!=null)
        {
            var userModel = controller.GetUserModel() as BeachActivityUserModel;
            // The tutorial counts as new only when the win count has grown past the last recorded
            // value; otherwise the wait is skipped.
            if (userModel.lastBlockVideoTutorLevel < userModel.winCount)
            {
                userModel.lastBlockVideoTutorLevel = userModel.winCount;
            }
            else
            {
                //天数未增加，对应关卡已经展示引导
                EnableContinue();
            }
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel() && controller2 != null)
        {
            var userModel = controller2.GetUserModel() as HalloweenActivityUserModel;
            if (userModel.lastLevelShowVideoTutorial != GameManager.Instance.CurrLevelStatus.Level)
            {
                //关卡未一致，可以展示引导
                userModel.lastLevelShowVideoTutorial = GameManager.Instance.CurrLevelStatus.Level;
            }
            else
            {
                //天数未增加，对应关卡已经展示引导
                EnableContinue();
            }
        }
        else
        {
            //不可能的情况
            MTDebug.LogError("ObstaclesIntroducePanel::OnShowEffectStart 异常");
            EnableContinue();
        }

        Track(_itemConfig.id.ToString(), "0", _trackType);

        _videoPlayer.Prepare();
        _slideDown.endCallBack = () =>
        {
            _videoPlayer.Play();
            _videoPlaying = true;

            // A value that is still positive means no skip or error happened during the slide, so
            // the configured force-show time starts together with playback.
            if (_vidioLength > 0)
            {
                _vidioLength = _itemConfig.videoForceShowTime;
            }
        };

        _slideUp.endCallBack = () =>
        {
            // Read before hiding, because the hide re-shows this panel for the next entry, and
            // that show dequeues from the same queue.
            bool tmpResult = _popupParams.Count == 0;
            PopupPanelManager.Current.HideObstaclesIntroducePanel(this);
            if (tmpResult)
            {
                LevelController.Current.LevelDoStart();
            }
        };

        _des.langKey = _itemConfig.descriptionKey;
        _des.Refresh();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnContinue()
    {
        // Disabled first so a second click or escape cannot start the move-out twice.
        _continueButton.interactable = false;
        RunMoveOutAction();

        if(_itemConfig!=null)Track(_itemConfig.id.ToString(), "1", _trackType);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        if (_popupParams.Count != 0)
        {
            PopupPanelManager.Current.ShowObstaclesIntroducePanel(_popupParams);
        }
    }

    private void RunMoveOutAction()
    {
        SoundManager.Instance.PopupWindowUp();
        LevelController.Current.OnLevelPreviewMoveOut();
        ForceToMakeOverLayFade();
        _slideUp.isExecute = true;
    }

    private void ForceToMakeOverLayFade()
    {
        // Makes the overlay transparent right away instead of waiting for the hide effect.
        _uiBoxOverlayInfo.alphaValue = 0;
        UIBoxOverlay.StaticUpdateView();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        // Escape is ignored while the video wait keeps the button locked.
        if (!_continueButton.interactable) return false;

        OnContinue();
        return true;
    }

    void Update()
    {
        if(_vidioLength > 0)
        {
            // Once the countdown crosses zero, the button unlocks and this block stops running.
            _vidioLength -= Time.deltaTime;
            if (_vidioLength <= 0)
            {
                _continueButton.interactable = true;
            }
            else
            {
                _continueButton.interactable = false;
            }
        }
    }

    private void Track(string guideId, string action, string type)
    {
        // Beach events also carry the activity's level group and config id; levels that belong to
        // neither activity send nothing.
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            BeachActivityController controller = ActivityManager.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent);
            if (controller != null)
            {
                Tracker.Instance.TrackBeachGuide(guideId, action, type, controller.GetConfig().LevelGroup,controller.GetConfig().Id);
            }
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            Tracker.Instance.TrackHalloweenGuide(guideId,action,type);
        }
    }
}
