/*
 * Shows a full-screen loading overlay that is kept as a single instance across scenes and plays a
 * skinnable Spine animation in and out. Show records the animation type, builds a new animation
 * object, picks its skin and plays it. When the show animation completes, the progress bar and
 * pictures appear and the caller's callback runs. Hide first plays the middle picture's exit and
 * then the main exit. When the main exit completes, the overlay is deactivated, the caller's
 * callback runs and the animation object is destroyed.
 */
using System;
using QuabeRex.Utils;
using UnityEngine;
using Spine.Unity;
using Spine;

public class LoadingTips : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake. Any later copy destroys itself in Awake.
    /// </summary>
    private static LoadingTips _instance;
    public static LoadingTips Instance
    {
        get
        {
            return _instance;
        }
    }
    [HideInInspector]
    public SkeletonGraphic midPic{ get { return _anim.midPic; } }
    /// <summary>
    /// When set, the next completed show animation raises the UI language change event once and
    /// then clears this flag.
    /// </summary>
    public bool sendLangChangeEvent;
    const int DEFAULT_INDEX = 1;

    [SerializeField]
    private Canvas _uiCanvas;
    [SerializeField]
    private ProgressBar _progressBar;

    public string PicShowAnimName = "in";
    public string PicHideAnimName = "out";

    /// <summary>
    /// Read by GetLoadingAnim. Show sets it before the animation is built.
    /// </summary>
    private LoadingAnimBase.LoadingAnimType _currLoadingAnimType = LoadingAnimBase.LoadingAnimType.LoadingAnim;
    /// <summary>
    /// The caller's callback for the current show or hide, consumed once by InvokeAnimFinish.
    /// </summary>
    private Action _animFinish;
    private bool _showProgress;

    private bool _isLoading = false;
    public bool isLoading { get { return _isLoading; } }

    private LoadingAnimBase _anim = null;

    /// <summary>
    /// Replaces _anim with a new instance parented under this object at an identity transform. It
    /// is made the first sibling so it draws behind the other children, such as the progress bar.
    /// Its show and hide completions call ShowFinish and HideFinish.
    /// </summary>
    private void InitAnim()
    {
        _anim = GetLoadingAnim();
        _anim.transform.SetParent(this.transform);
        _anim.transform.localPosition = Vector3.zero;
        _anim.transform.localScale = Vector3.one;
        _anim.transform.localRotation = Quaternion.identity;
        _anim.transform.SetAsFirstSibling();
        _anim.gameObject.SetActive(true);

        _anim.SetCallback(
            (TrackEntry o) => { ShowFinish();  },
            (TrackEntry o) => { HideFinish();  }
        );
    }

    LoadingAnimBase GetLoadingAnim()
    {
        GameObject loadingAnim = null;
        if (_currLoadingAnimType == LoadingAnimBase.LoadingAnimType.LoadingAnim)
        {

            // -1 means no stored skin. Any value of 0 or less falls through to a random pick.
            int index = -1;
            if (GameManager.Instance != null && GameManager.Instance.User != null)
            {
                index = GameManager.Instance.User.loadingTipsStatus.SkinIndex;
            }

            if (index <= 0)
            {
                // The integer Range excludes its upper bound, so this picks a value from 1 to 4.
                index = UnityEngine.Random.Range(1, 5); 
            }
            // Skin 1 comes from the fallback below. Other skins need the downloadable bundle; when
            // it is missing, a download is started and this build uses skin 1. For example, index
            // 3 with the bundle present loads ".../LoadingAnim3.prefab".
            if (index != DEFAULT_INDEX)
            {
                if (!AssetBundleManager.Instance.HasMissingAssets(true, "loadinganim.ab"))
                {
                    var loadingTipsPath = "Assets/Art/AbResources/AutoDownloadNotBlock/Loading/" + _currLoadingAnimType.ToString() + index + ".prefab";
                    loadingAnim = AssetUtility.InstantiatePrefab(loadingTipsPath, false, true, true);
                }
                else
                {
                    AssetBundleManager.Instance.DownloadMissingAssets(true, "loadinganim.ab");
                }
            }
        }
        else if (_currLoadingAnimType == LoadingAnimBase.LoadingAnimType.BeachAnim)
        {
            loadingAnim = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/BeachPartyEvent/BeachAnim.prefab", false, true, true);
        }
        else if (_currLoadingAnimType == LoadingAnimBase.LoadingAnimType.HardLevelAnim)
        {
            var hardLoadingAnim = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HardLevelLabel/HardLevelLoadingAnim.prefab", false, true, true);
            if (hardLoadingAnim == null)
            {
                MTDebug.LogError("[LoadingTips] 加载难关loading未成功!");
                // Changing the stored type means later builds also use the normal animation until
                // Show sets a type again.
                _currLoadingAnimType = LoadingAnimBase.LoadingAnimType.LoadingAnim;
                return GetLoadingAnim();
            }
            return hardLoadingAnim.GetComponent<LoadingAnimBase>();
        }
        else
        {
            // Any other type is loaded by its enum name.
            loadingAnim = AssetUtility.InstantiatePrefab(_currLoadingAnimType.ToString(), false, false, true);
        }
        if(loadingAnim == null)
        {
            // Last resort for every branch that produced nothing: the default "LoadingAnim1"
            // prefab.
            string defaultName = "LoadingAnim" + DEFAULT_INDEX;
            loadingAnim = AssetUtility.InstantiatePrefab(defaultName, true, false, true);
        }
        return loadingAnim.GetComponent<LoadingAnimBase>();
    }

    /// <summary>
    /// Keeps only one instance alive across scene loads, and that instance starts hidden until
    /// Show.
    /// </summary>
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        gameObject.SetActive(false);
    }

    void OnLevelWasLoaded()
    {
        // Each scene brings its own main camera, so the canvas is pointed at it again after every
        // load.
        UpdateCamera();
    }

    private void UpdateCamera()
    {
        // Also called on Show and Hide, in case the main camera changed without a scene load.
        _uiCanvas.worldCamera = Camera.main;
        _uiCanvas.planeDistance = 0.5f;
    }
    
    /// <summary>
    /// 设置不同模式下的对应loading界面皮肤
    /// </summary>
    private void SetLoadingScreenSkin()
    {
        var user = GameManager.Instance.User;
        // Stays -1 unless the skin rules below run, in which case SetSkin receives -1.
        int index = -1;
        if (user != null)
        {
            var lastSceneType = GameManager.Instance.LastSceneType;
            var currSceneType = GameManager.Instance.CurrSceneType;
            var levelStatus = GameManager.Instance.CurrLevelStatus;

            #region 进入关卡检查是否有换皮规则
            // The skin rules apply when entering a level or when returning from a level to the
            // map.
            if (currSceneType == SceneType.LevelScene ||
                (lastSceneType == SceneType.LevelScene && currSceneType == SceneType.MapScene))
            {
                index = user.loadingTipsStatus.SkinIndex;
                // The skin changes again once PlayTime passes times × allInterval.
                int times = user.loadingTipsStatus.SkinChangedTimes;
                int allInterval = 72000; //20小时

                // A level's first play always gets a new random skin, and the period count
                // restarts at 1.
                if (currSceneType == SceneType.LevelScene && levelStatus.PlayCount == 0)
                {
                    index = LoadingAnimBase.GetRandomAnimIndex(_currLoadingAnimType, index);
                    user.loadingTipsStatus.SkinIndex = index;
                    user.loadingTipsStatus.SkinChangedTimes = 1;

                }
                else if (currSceneType == SceneType.LevelScene && levelStatus.PlayTime > times * allInterval)
                {
                    index = LoadingAnimBase.GetRandomAnimIndex(_currLoadingAnimType, index);
                    user.loadingTipsStatus.SkinIndex = index;

                    // Advances times to the first multiple of allInterval that is not below
                    // PlayTime. For example, times 1 with PlayTime 150000 steps to 2 (144000) and
                    // then to 3 (216000). The counter bounds the loop; when it runs out, PlayTime
                    // and times are reset instead.
                    int loop = 100;
                    while (loop-- > 0 && times * allInterval < levelStatus.PlayTime)
                    {
                        times++;
                    }
                    if(loop <= 0)
                    {
                        levelStatus.PlayTime = 0; 
                        times = 1;
                    }
                    user.loadingTipsStatus.SkinChangedTimes = times;
                }
                else if(index < 0)
                {
                    //无效数据
                    index = LoadingAnimBase.GetRandomAnimIndex(_currLoadingAnimType, index);
                    // A negative stored index in neither case above is replaced and saved, so
                    // later loads reuse it.
                    user.loadingTipsStatus.SkinIndex = index;
                    user.loadingTipsStatus.SkinChangedTimes = 1;
                }
            }
            #endregion
        }

        // This must run after the type is set and before SetSkin, because it creates the _anim
        // that SetSkin works on.
        InitAnim();
        _anim.SetSkin(index);
    }

    public void Show(bool showProgress, Action animFinish, LoadingAnimBase.LoadingAnimType animType = LoadingAnimBase.LoadingAnimType.LoadingAnim)
    {
        // Halloween requests are served by the normal loading animation.
        if (animType == LoadingAnimBase.LoadingAnimType.HalloweenAnim)
        {
            animType = LoadingAnimBase.LoadingAnimType.LoadingAnim;
        }

        _currLoadingAnimType = animType;
        _isLoading = true;
        UpdateCamera();
        _showProgress = showProgress;
        _animFinish = animFinish;
        UIManager.Instance.ShowUILoadingOverlay();
        gameObject.SetActive(true);
        // The bar stays hidden until the show animation completes. ShowFinish turns it on if
        // showProgress was set.
        _progressBar.gameObject.SetActive(false);

        SetLoadingScreenSkin();

        // Play(true) runs the show animation, and its completion calls ShowFinish.
        _anim.Play(true);
        
        SoundManager.Instance.WallPaperTransition();       
    }

    public void Hide(Action animFinish)
    {
        // The flag is cleared even when the overlay is already hidden. In that case animFinish is
        // dropped without being called.
        _isLoading = false;
        if (!gameObject.activeSelf)
        {
            return;
        }
        UpdateCamera();
        _animFinish = animFinish;

        _progressBar.gameObject.SetActive(false);

        // The middle picture's exit runs first, and only its completion makes PicHideAnimCallback
        // start the main exit. Without a picture, the main exit starts at once.
        if (midPic != null)
        {
            midPic.AnimationState.Complete += PicHideAnimCallback;
            midPic.AnimationState.SetAnimation(0, PicHideAnimName, false);
        }
        else
        {
            PicHideAnimCallback(null);
        }
        if(_anim.decoratedSpine != null)
        {
            SpineUtil.PlayAnim(_anim.decoratedSpine, "out", false);
        }      
    }

    private void InvokeAnimFinish()
    {
        // The field is cleared before the callback runs, so a callback that starts a new Show or
        // Hide keeps its own callback. This also means each callback fires at most once.
        Action finishCb = _animFinish;
        _animFinish = null;
        if (finishCb != null)
        {
            finishCb(); 
        }
    }

    private void ShowFinish()
    {
        if (sendLangChangeEvent)
        {
            sendLangChangeEvent = false;
            QuabeRex.EventManager.ExecuteEvent("UITextLanguage_CHANGE_UI_LANG_CONTENT_EVENT");
        }

        // The bar appears only if Show asked for it, and it is reset to 0 without tweening.
        if (_showProgress)
        {
            _progressBar.gameObject.SetActive(true);
            _progressBar.SetValueImmedia(0f);
        }

        if (midPic != null)
        {
            midPic.gameObject.SetActive(true);
            SpineUtil.PlayAnim(midPic, PicShowAnimName, false);
        }

        if (_anim.decoratedSpine != null)
        {
            _anim.decoratedSpine.gameObject.SetActive(true);
            SpineUtil.PlayAnim(_anim.decoratedSpine, "in", false);
        }
        // The caller's callback runs last, after the overlay content is visible.
        InvokeAnimFinish();
    }

    private void HideFinish()
    {
        gameObject.SetActive(false);
        UIManager.Instance.HideUILoadingOverlay();
        // The callback may call Show, which builds a new _anim. The finished animation is kept
        // here so that only it is destroyed and a newer _anim is not cleared.
        LoadingAnimBase finishedAnim = _anim;
        InvokeAnimFinish();
        Destroy(finishedAnim.gameObject);
        if (_anim == finishedAnim)
        {
            _anim = null;
        }
        // Frees the assets left unused after the destroyed animation.
        Resources.UnloadUnusedAssets();
    }

    public void SetProgress(float value)
    {
        _progressBar.SetValueTween(value);
    }

    public void SetProgressFinished(Action progressFinished)
    {
        _progressBar.finishedCallback = progressFinished;
    }

    private void PicHideAnimCallback(TrackEntry e)
    {
        if (midPic != null)
        {
            // The handler is removed on the first completion, so later completions on this picture
            // do not restart the main exit.
            midPic.AnimationState.Complete -= PicHideAnimCallback;
        }
        _anim.Play(false);
    }
}
