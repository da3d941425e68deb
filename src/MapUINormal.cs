/*
 * Runs the main map HUD with its play, home, settings, editor and world map buttons, animating a
 * set of UIElementEffects in and out. Hiding returns the longest hide duration, which Hide passes
 * to the base class and to the notice box lock. The HUD also hides while a box overlay is open and
 * shows again when it closes. It swaps bonus and normal play buttons on level changes and polls
 * for new help messages each frame.
 */
using QuabeRex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class MapUINormal : MapUIBase
{
    public Text levelNum;
    public GameObject ButtonPlay;
    public GameObject ButtonPlayBonus;
    public UIElementEffect[] _uiEffects;
    public SkeletonGraphic newMessageAnim;

    /// <summary>
    /// Returns the level the play button opens: the bonus level while bonus mode is on, otherwise
    /// the user's current level.
    /// </summary>
    public static int GetPlayLevelID()
    {
        var id = Singleton<GameManager>.Instance.User.LevelStatus.Level;
        if (BonusDataManager.Instance.isBonus)
        {
            id = BonusDataManager.Instance.GetBonusLevel();
        }
        return id;
    }

    /// <summary>
    /// Last seen overlay state, so the overlay event acts only on a change.
    /// </summary>
    bool _hasBox;

    protected override void Awake()
    {
        base.Awake();
        // Falls back to every UIElementEffect under this object when none are assigned in the
        // inspector.
        if (_uiEffects == null || _uiEffects.Length == 0)
        {
            _uiEffects = GetComponentsInChildren<UIElementEffect>();
        }
        
        UpdateView();
        _hasBox = UIBoxOverlay.HasBox();
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
        newMessageAnim.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }

    public override void Show()
    {
        base.Show();
        PlayShowAnimation();
    }

    void PlayShowAnimation()
    {
        for(int i = 0; i < _uiEffects.Length; ++i)
        {
            if (_uiEffects[i] != null && _uiEffects[i].gameObject.activeSelf)
            {
                _uiEffects[i].ShowAnim();
            }
        }
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        // Starting at 0 keeps a negative result from shortening the notice lock.
        float hideAnimTime = 0;
        var res = PlayHideAnimation();
        hideAnimTime = Mathf.Max(hideAnimTime, res);

        // Notice boxes stay locked for the hide duration and the base Hide receives the same time;
        // effects taking 0.3 s and 0.5 s give 0.5 s.
        Singleton<GameManager>.Instance.SetLockShowNoticeBoxTimeLength(hideAnimTime);
        Hide(hideAnimTime, status, cutscene, type);
    }

    /// <summary>
    /// Starts the hide of every active effect and returns the longest duration reported, or 0 when
    /// none are active.
    /// </summary>
    public float PlayHideAnimation()
    {
        var hideAnimTime = 0f;
        for (int i = 0; i < _uiEffects.Length; ++i)
        {
            if(_uiEffects[i] != null && _uiEffects[i].gameObject.activeSelf)
            {
                hideAnimTime = Mathf.Max(_uiEffects[i].HideAnim(), hideAnimTime);
            }
        }
        return hideAnimTime;
    }

    public bool IsHideAnimation()
    {
        for (int i = 0; i < _uiEffects.Length; ++i)
        {
            if (_uiEffects[i] != null && _uiEffects[i].gameObject.activeSelf && _uiEffects[i].IsHideAction)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsShowAnimation()
    {
        for (int i = 0; i < _uiEffects.Length; ++i)
        {
            if (_uiEffects[i] != null && _uiEffects[i].gameObject.activeSelf && _uiEffects[i].IsShowAction)
            {
                return true;
            }
        }
        return false;
    }

    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Acts only while active and when HasBox differs from the cached value. An opening overlay
        // hides the HUD unless it is already hiding. A closing one shows it unless it is already
        // showing.
        if (IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
                if (!IsHideAnimation())
                {
                    PlayHideAnimation();
                }
            }
            else
            {
                if (!IsShowAnimation())
                {
                    Show();
                }
            }
        }
    }

    public void OnHomeClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        if (MapManager.Current.AreaResouceIsOK())
        {
            // Back input is blocked for 1 s while switching to the Task status, and only when area
            // resources are ready.
            Singleton<UIManager>.Instance.backBlockTime = 1.0f;
            Hide(HopEnvStatus.Task, string.Empty, CutsceneStartType.None);
        }
    }
	
    public void OnPlayClick()
    {
        Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        // The start box opens the bonus level when bonus mode is on.
        PopupPanelManager.Current.ShowStartBox(GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton);
        PlayHideAnimation();
    }

    public void OnSettingClick()
    {
        PlayHideAnimation();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnEditorClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        HopEnvController.Current.Status = HopEnvStatus.Editer;
    }

    public void OnWorldMapClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        if (MapManager.Current.AreaResouceIsOK())
        {
            Singleton<UIManager>.Instance.backBlockTime = 1.0f;
            PopupPanelManager.Current.ShowWorldMap();
            PlayHideAnimation();
        }
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    void UpdateView()
    {
        // Exactly one of the two play buttons is visible.
        var isBonus = BonusDataManager.Instance.isBonus;
        ButtonPlayBonus.SetActive(isBonus);
        ButtonPlay.SetActive(!isBonus);
    }

    private void Update()
    {
        // Polled each frame; the animation object is toggled only when the flag differs from its
        // active state.
        var hasNewMessage = HopHelpshift.Instance != null && HopHelpshift.Instance.hasNewMessage;
        if(hasNewMessage != newMessageAnim.gameObject.activeSelf)
        {
            newMessageAnim.gameObject.SetActive(hasNewMessage);
        } 
    }
}
