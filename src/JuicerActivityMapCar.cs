/*
 * Animates the juicer activity's car on the map and opens the activity's main UI when clicked.
 * Awake publishes the static Instance and registers the click handler, and Start subscribes to the
 * main spine's completion event and starts idle. Completions then step through idle, tidy and
 * tidy-back, with spineBack shown only during tidy-back, and the cycle is paused during cutscenes.
 * Update enables or disables both skeleton components depending on whether an overlay box, a
 * loading screen or a non-map scene is present.
 */
using QuabeRex;
using Spine;
using Spine.Unity;
using DG.Tweening;
using Hop;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public sealed class JuicerActivityMapCar : ActivityMapBaseController
{
    public SkeletonAnimation spine;
    public SkeletonAnimation spineBack;
    public static JuicerActivityMapCar Instance { get; private set; }
    public string spineIdleName;
    public string spineTidyName;
    public string spineTidyBackName;
    
    #region Private Variables

    /// <summary>
    /// Last enabled state written to both skeletons. Update writes only when this differs from the
    /// new state.
    /// </summary>
    private bool _spinePlaying;
    /// <summary>
    /// While true, OnSpineComplete ignores completions, so the car stays on idle.
    /// </summary>
    private bool _cutscenePlaying;

    #endregion

    #region Protected Functions

    protected override void Awake ()
    {
        base.Awake ();
        Instance = this;
        spine.CheckEnable (false);
        EventTriggerListener.Get (gameObject).onClick += OnClick;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy ();
        Instance = null;
    }

    protected override void BeforeChangeMap()
    {
        base.BeforeChangeMap();
    }

    #endregion

    #region Private Functions

    private void Start()
    {
        spine.loop = true;
        spineBack.loop = true;
        spine.AnimationState.Complete += OnSpineComplete;
        PlaySpineIdle();
    }

    /// <summary>
    /// Any one of an open box, a loading screen or a scene other than the map pauses both
    /// skeletons.
    /// </summary>
    private void Update()
    {
        // if box showing
        bool shouldPlay = true;
        if (UIBoxOverlay.HasBox())
        {
            shouldPlay = false;
        }
        
        // cutscene showing
        if (LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
        {
            shouldPlay = false;
        }
        else if (QuabeRex.Singleton<GameManager>.Instance.CurrSceneType != SceneType.MapScene)
        {
            shouldPlay = false;
        }
        
        if (_spinePlaying != shouldPlay)
        {
            _spinePlaying = shouldPlay;
            spine.enabled = shouldPlay;
            spineBack.enabled = shouldPlay;
        }
    }

    /// <summary>
    /// Both cutscene handlers reset the car to idle. Only the finish allows the cycle to resume.
    /// </summary>
    public void OnCutsceneStarted()
    {
        _cutscenePlaying = true;
        PlaySpineIdle();
    }
    public void OnCutsceneFinished()
    {
        _cutscenePlaying = false;
        PlaySpineIdle();
    }
    
    #endregion

    #region Events

    /// <summary>
    /// 点击打开果汁吧主页面。
    /// </summary>
    private void OnClick(GameObject go)
    {
        // Opens only when the activity period is Started and its status is Normal. Clicks are
        // ignored otherwise.
        if (ActivityManager.Instance.GetPeriod(ActivityType.JuicerEvent) == ActivityPeriod.Started
            && ActivityManager.Instance.GetStatus(ActivityType.JuicerEvent) == ActivityStatus.Normal)
        {
            PopupPanelManager.Current.ShowJuicerActivityMainUI (JuicerActivityMainUI.OpenSource.FromScene);
        }
    }

    #endregion

    #region Spine

    /// <summary>
    /// Reactivates the object first because HideSpineBack may have deactivated it.
    /// </summary>
    private void PlaySpine(SkeletonAnimation skeleton, string animationName)
    {
        skeleton.gameObject.SetActive(true);
        SpineUtil.PlayAnim(skeleton, animationName, true);
    }

    private void PlaySpineIdle()
    {
        PlaySpine(spine, spineIdleName);
        HideSpineBack();
    }
    
    private void HideSpineBack()
    {
        spineBack.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each animation loops, so completion fires at the end of its first loop. This moves idle to
    /// tidy, tidy to tidy-back on both skeletons, and tidy-back back to idle.
    /// </summary>
    private void OnSpineComplete(TrackEntry track)
    {
        if (_cutscenePlaying)
            return;
        var name = track.animation.Name;
        if (name == spineIdleName)
        {
            PlaySpine(spine, spineTidyName);
            HideSpineBack();
        }
        else if (name == spineTidyName)
        {
            PlaySpine(spine, spineTidyBackName);
            PlaySpine(spineBack, spineTidyBackName);
        }
        else if (name == spineTidyBackName)
        {
            PlaySpineIdle();
        }
    }
    

    #endregion
}
