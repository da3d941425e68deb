/*
 * Runs the show and hide animations of a popup panel and the lifecycle work around them.
 * ShowPopupPanel and HidePopupPanel store the given PopupPanelAnimInfo through SetAnimInfo, which
 * first calls StopAnim to end any running animation. They then run a start hook, pick an effect
 * from the info's wayType, and start a slide action sequence, a canvas fade or a jelly curve. Each
 * of these calls the matching done hook when it ends. The start hooks set _showing and _hiding,
 * the done hooks clear them, and StopAnim fires whichever done hook is still pending. After a
 * hide, the panel is destroyed unless UIManager holds a cached object for its type or a show is
 * replacing the hide.
 */
using System;
using UnityEngine;

using QuabeRex;
using QuabeRex.Actions;

/// <summary>
/// A MonoBehaviour base for popups, which subclasses extend through the virtual hooks, the effect
/// mapping and GetExtraYoffset.
/// </summary>
public class PopupPanel : MonoBehaviour, IEscape
{
    /// <summary>
    /// Event name raised at hide start, carrying the panel's popupPanelType so listeners can tell
    /// which panel is closing.
    /// </summary>
    public const string POPUP_PANEL_CLOSE = "PopupPanel.close";

    /// <summary>
    /// The transform that the slides move, the jelly curve drives and the fade acts on; Awake falls
    /// back to the panel's own transform when none is assigned.
    /// </summary>
    public Transform mainContent;

    public UserInfoParams userInfoParams;

    private bool _showing;
    private bool _hiding;
    /// <summary>
    /// True only while ShowPopupPanel swaps the anim info, so that a hide which StopAnim completes
    /// at that moment keeps the object instead of destroying it.
    /// </summary>
    private bool _reshowing;

    protected UIBoxOverlayInfo _uiBoxOverlayInfo;

    private CanvasGroupFade _canvasGroupFade;
    private CurveTemplate _popupJellyCurve;
    private UIElementEffect[] _uiEffects;

    /// <summary>
    /// Rest position captured in Awake: slides start and end relative to it, and StopAnim restores
    /// it.
    /// </summary>
    private Vector3 _originalPos;

    private Vector3 _originalScale;

    public event OnDoneHandler OnShowDone;

    public event OnDoneHandler OnHideDone;

    protected PopupPanelAnimInfo _popupPanelAnimInfo;

    /// <summary>
    /// Tag put on every slide sequence so StopAnim can stop exactly those actions on mainContent.
    /// </summary>
    public int animActionTag;

    public bool autoPlayUIEffectAnim;

    public PopupPanel()
    {
        animActionTag = 2000001;
        autoPlayUIEffectAnim = true;
    }

    public virtual bool CanEscape()
    {
        // Escape is refused while TutorManager.isTutorAct() returns true.
        if (TutorManager.isTutorAct())
        {
            return false;
        }

        return true;
    }

    public virtual void BoxOverlayClick()
    {
    }

    /// <summary>
    /// Maps the requested way to an effect, with Recover giving a fade and any unmapped value
    /// giving NONE, which makes Show and Hide finish at once. DIY is not produced here; with DIY
    /// this class calls no done hook, so _showing or _hiding stays set until StopAnim or other code
    /// calls it.
    /// </summary>
    protected virtual PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        if (showType == PopupPanelWayType.JELLY)
        {
            return PopupEffectType.JELLY;
        }
        else if (showType == PopupPanelWayType.Recover)
        {
            return PopupEffectType.FADE;
        }
        else if (showType == PopupPanelWayType.SLIDE_UP)
        {
            return PopupEffectType.SLIDE_UP;
        }
        else if (showType == PopupPanelWayType.SLIDE_LEFT)
        {
            return PopupEffectType.SLIDE_LEFT;
        }
        else if (showType == PopupPanelWayType.SLIDE_RIGHT)
        {
            return PopupEffectType.SLIDE_RIGHT;
        }
        else if (showType == PopupPanelWayType.SLIDE_DOWN)
        {
            return PopupEffectType.SLIDE_DOWN;
        }

        return PopupEffectType.NONE;
    }

    protected virtual void OnShowEffectStart()
    {
        _showing = true;
        // The object is activated before any effect starts, because inactive objects run no
        // animation components.
        this.gameObject.SetActive(true);

		this.PlayShowEffectSound ();

        // The black bar is hidden while a popup shows, and OnHideEffectStart shows it again.
        if (BlackBar.Current != null && BlackBar.Current.IsShow)
        {
            BlackBar.Current.Hide();
        }
        this.SetUserInfo(true);

        Tracker.Instance.TrackPanelOpen(_popupPanelAnimInfo.trackV1.ToString(), _popupPanelAnimInfo.trackV4);

        EventManager.ExecuteEvent<string>("UI_VIEW_SHOW_START", this.gameObject.name);
    }

	protected virtual void PlayShowEffectSound()
	{
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.WindowOpen();
        }
    }

    protected virtual void OnShowEffectDone()
    {
        _showing = false;

        if (OnShowDone != null)
            OnShowDone();

        EventManager.ExecuteEvent<string>("UI_VIEW_SHOW_FINISHED", this.gameObject.name);
    }

    protected virtual void OnHideEffectStart()
    {
        _hiding = true;

		this.PlayHideEffectSound();
        if (BlackBar.Current != null && !BlackBar.Current.IsShow)
        {
            BlackBar.Current.Show();
        }

        Tracker.Instance.TrackPanelClose(_popupPanelAnimInfo.trackV1.ToString(), _popupPanelAnimInfo.trackV3, _popupPanelAnimInfo.trackV4);
        if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.popupPanelType != null)
        {
            EventManager.ExecuteEvent<Type>(PopupPanel.POPUP_PANEL_CLOSE, _popupPanelAnimInfo.popupPanelType);
        }
    }

	protected virtual void PlayHideEffectSound()
	{
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.WindowClose();
        }
    }

    /// <summary>
    /// Clears the hiding flag, hides the user info and deactivates the panel before raising
    /// OnHideDone, so listeners see the finished state.
    /// </summary>
    protected virtual void OnHideEffectDone()
    {
        _hiding = false;
        SetUserInfo(false);
		this.gameObject.SetActive (false);
        if (OnHideDone != null)
            OnHideDone();

        // A panel with no cached copy is destroyed unless a show is replacing the hide; otherwise
        // it is kept and only its anim info is cleared for reuse.
        if (!_reshowing && Singleton<UIManager>.Instance.GetCacheGameObject(_popupPanelAnimInfo.popupPanelType) == null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            this.SetAnimInfo(null);
        }
    }

    protected virtual void Awake()
    {
        this.gameObject.tag = "IEscape";
        // Strips the instantiation suffix so the name passed with the UI_VIEW events equals the
        // prefab's name.
        this.gameObject.name = this.gameObject.name.Replace("(Clone)", string.Empty);
        _uiBoxOverlayInfo = this.gameObject.GetComponent<UIBoxOverlayInfo>();

        if (_uiBoxOverlayInfo == null) {
            _uiBoxOverlayInfo = this.gameObject.AddComponent<UIBoxOverlayInfo>();
        }

        // Clicks on the overlay are routed to the virtual BoxOverlayClick, which does nothing
        // unless a subclass overrides it.
        _uiBoxOverlayInfo.BoxOverlayClick = BoxOverlayClick;

        if (mainContent == null) {
            this.mainContent = this.transform;
        }

        // Rest position and scale are read only here; call UpdateOriginalPos or
        // UpdateOriginalScale if the layout changes later.
        UpdateOriginalPos();
        UpdateOriginalScale();

        _canvasGroupFade = mainContent.gameObject.GetComponent<CanvasGroupFade>();
        if (_canvasGroupFade == null)
        {
            _canvasGroupFade = mainContent.gameObject.AddComponent<CanvasGroupFade>();
        }
    }

    protected virtual void OnDestroy()
    {
        // Cleanup runs only while the game is active and launched. It unloads the bundle assets
        // tagged with the panel's url, then hides the user info and clears the anim info.
        if (GameManager.GameIsActive && GameManager.Instance.isLaunched)
        {
            if (_popupPanelAnimInfo != null && AssetBundleManager.Instance != null && AssetBundleManager.Instance.IsAssetInBundle(_popupPanelAnimInfo.url))
            {
                AssetBundleManager.Instance.UnloadAssetsByTag(_popupPanelAnimInfo.url, false);
            }

            SetUserInfo(false);
            SetAnimInfo(null);
        }
    }

    public virtual bool IsShowingOrHiding()
    {
        return _showing || _hiding;
    }

    public bool IsShowing()
    {
        return _showing;
    }

    public bool IsHiding()
    {
        return _hiding;
    }

    public void UpdateOriginalPos()
    {
        _originalPos = mainContent.localPosition;
    }

    public void UpdateOriginalScale()
    {
        _originalScale = mainContent.localScale;
    }

    protected virtual int GetExtraYoffset()
    {
        return 0;
    }

    public void ShowPopupPanel(PopupPanelAnimInfo info)
    {
        if (info == null)
        {
            return;
        }

        // _reshowing covers only the SetAnimInfo call, whose StopAnim may complete a pending hide.
        _reshowing = true;
        SetAnimInfo(info);
        _reshowing = false;

        // Moving to the last sibling draws the panel above the others under the same parent.
        transform.SetAsLastSibling();

        info.InvokeOnLoadDone(this);

        OnShowEffectStart();

        if (autoPlayUIEffectAnim)
        {
            _uiEffects = this.gameObject.GetComponentsInChildren<UIElementEffect>();
            for (int i = 0; i < _uiEffects.Length; i++)
            {
                _uiEffects[i].ShowAnim();
            }
        }

        PopupEffectType effectType = this.GetEffectTypeByWayType(info.wayType);
        MTFiniteTimeAction topActions = null;

        // Design resolution defaults to 1920 by 1080 unless the main camera has a CameraAdapter,
        // and the slide-in start points are offset by it.
        float designWidth = 1920;
        float designHeight = 1080;

        if (Camera.main.GetComponent<CameraAdapter>() != null)
        {
            designWidth = Camera.main.GetComponent<CameraAdapter>().designWidth;
            designHeight = Camera.main.GetComponent<CameraAdapter>().designHeight;
        }

        switch (effectType)
        {
            case PopupEffectType.SLIDE_DOWN:
                // For example, with designHeight 1080, no extra offset and a rest y of 0, the
                // panel starts at y 1080 and slides down to 0.
                mainContent.localPosition = _originalPos + Vector3.up * (designHeight + GetExtraYoffset());
                topActions = this.ShowSideAnim(_originalPos, 0, -1, 0.65f);
                break;
            case PopupEffectType.SLIDE_UP:
                mainContent.localPosition = _originalPos + Vector3.down * designHeight;
                topActions = this.ShowSideAnim(_originalPos, 0, 1, 0.65f);
                break;
            case PopupEffectType.SLIDE_RIGHT:
                mainContent.localPosition = _originalPos + Vector3.left * designWidth;
                topActions = this.ShowSideAnim(_originalPos, 1, 0, 0.65f);
                break;
            case PopupEffectType.SLIDE_LEFT:
                mainContent.localPosition = _originalPos + Vector3.right * designWidth;
                topActions = this.ShowSideAnim(_originalPos, -1, 0, 0.65f);
                break;
            case PopupEffectType.FADE:
                // Fade and jelly call the done hook themselves, so they leave topActions null.
                _canvasGroupFade.FadeInAnim(this.OnShowEffectDone);
                break;
            case PopupEffectType.JELLY:
                // A new curve is created on each show; the in curve runs for 0.85 seconds and the
                // out curve for 0.45 seconds.
                _popupJellyCurve = AssetUtility.CreateCurveTemplate("popupJellyCurve_in");
                _popupJellyCurve.info.duration = 0.85f;
                _popupJellyCurve.target = this.mainContent;
                _popupJellyCurve.endCallBack = this.OnShowEffectDone;
                _popupJellyCurve.isExecute = true;
                break;
            case PopupEffectType.DIY:
                break;
            default:
                OnShowEffectDone();
                break;
        }

        if (topActions != null)
        {
            // The sequence runs the slide and then OnShowEffectDone, and is tagged so StopAnim can
            // cancel it.
            MTSequence seqAction = new MTSequence(topActions, new MTCallFunc(this.OnShowEffectDone));
            seqAction.Tag = this.animActionTag;

            this.mainContent.gameObject.RunActions(seqAction);
        }
    }

    public void HidePopupPanel(PopupPanelAnimInfo info)
    {
        // A second hide during a hide is ignored. A hide during a show goes ahead: its SetAnimInfo
        // calls StopAnim, which first completes the show.
        if (_hiding)
        {
            return;
        }

        if (info == null)
        {
            return;
        }

        SetAnimInfo(info);

        OnHideEffectStart();

        if (autoPlayUIEffectAnim)
        {
            _uiEffects = this.gameObject.GetComponentsInChildren<UIElementEffect>();
            for (int i = 0; i < _uiEffects.Length; i++)
            {
                _uiEffects[i].HideAnim();
            }
        }

        PopupEffectType effectType = this.GetEffectTypeByWayType(info.wayType);
        MTFiniteTimeAction topActions = null;

        switch (effectType)
        {
            case PopupEffectType.SLIDE_DOWN:
                // Hide targets are offset by the screen's pixel size rather than the design size,
                // and each is a single 0.3 second eased move.
                topActions = this.HideSideAnim(0.3f, _originalPos + Vector3.down * (Screen.height + GetExtraYoffset()));
                break;
            case PopupEffectType.SLIDE_UP:
                topActions = this.HideSideAnim(0.3f, _originalPos + Vector3.up * Screen.height);
                break;
            case PopupEffectType.SLIDE_RIGHT:
                topActions = this.HideSideAnim(0.3f, _originalPos + Vector3.left * Screen.width);
                break;
            case PopupEffectType.SLIDE_LEFT:
                topActions = this.HideSideAnim(0.3f, _originalPos + Vector3.right * Screen.width);
                break;
            case PopupEffectType.FADE:
                _canvasGroupFade.FadeOutAnim(this.OnHideEffectDone);
                break;
            case PopupEffectType.JELLY:
                _popupJellyCurve = AssetUtility.CreateCurveTemplate("popupJellyCurve_out");
                _popupJellyCurve.info.duration = 0.45f;
                _popupJellyCurve.target = this.mainContent;
                _popupJellyCurve.endCallBack = this.OnHideEffectDone;
                _popupJellyCurve.isExecute = true;
                break;
            case PopupEffectType.DIY:
                break;
            default:
                OnHideEffectDone();
                break;
        }

        if (topActions != null)
        {
            MTSequence seqAction = new MTSequence(topActions, new MTCallFunc(this.OnHideEffectDone));
            seqAction.Tag = this.animActionTag;

            this.mainContent.gameObject.RunActions(seqAction);
        }
    }

    public MTFiniteTimeAction ShowSideAnim(Vector3 targetPos, int x, int y, float time)
    {
        // Offsets scale with the screen, using width over 1080 and height over 1920, and x and y
        // give the direction of travel.
        float xOff = Screen.width / 1080f * x;
        float yOff = Screen.height / 1920f * y;
        // Dividing by 0.68 makes the three steps, 0.5, 0.1 and 0.08 of the scaled time, add up to
        // the requested time; for 0.65 seconds they last about 0.478, 0.096 and 0.077.
        time = time / 0.68f;
        // Overshoots the target by 100 offset units in the direction of travel, springs back to 80
        // units short of it, then settles on it. For example, on a 1920 pixel high screen sliding
        // down, y goes to target minus 100, then target plus 80, then the target.
        MTFiniteTimeAction down = new MTEaseIn(new MTMoveTo(0.5f * time, new Vector3(targetPos.x + 100 * xOff, targetPos.y + 100 * yOff, targetPos.z)), 2.0f);

        MTFiniteTimeAction up = new MTMoveTo(0.1f * time, new Vector3(targetPos.x - 80 * xOff, targetPos.y - 80 * yOff, targetPos.z));

        MTFiniteTimeAction orignal = new MTMoveTo(0.08f * time, targetPos);

        return new MTSequence(down, up, orignal);
    }

    public MTFiniteTimeAction HideSideAnim(float time, Vector3 targetPos)
    {
        return new MTEaseIn(new MTMoveTo(time, targetPos), 2.0f);
    }

    public void StopAnim()
    {
        // The jelly curve is cancelled only if it still drives this panel's mainContent.
        if (_popupJellyCurve != null && _popupJellyCurve.target == mainContent)
        {
            _popupJellyCurve.isExecute = false;
        }

        _popupJellyCurve = null;

        if (_canvasGroupFade != null)
        {
            _canvasGroupFade.StopActionAnim();
            _canvasGroupFade.ResetAlpha();
        }

        // Stops the tagged slides and restores the rest position and scale, so a later show starts
        // from a known state.
        if (mainContent != null)
        {
            mainContent.gameObject.StopAction(animActionTag);
            mainContent.localPosition = _originalPos;
            mainContent.localScale = _originalScale;
        }

        if (_uiEffects != null)
        {
            for (int i = 0; i < _uiEffects.Length; i++) {
                _uiEffects[i].StopEffect();
            }
            _uiEffects = null;
        }

        // Pending done hooks fire last, so an interrupted show still raises its events and an
        // interrupted hide still deactivates or destroys the panel.
        if (_showing)
        {
            OnShowEffectDone();
        }
        if (_hiding)
        {
            OnHideEffectDone();
        }
    }

    /// <summary>
    /// Shows or hides the shared UserInfo with this panel's parameters, and does nothing when no
    /// UserInfo.Current exists.
    /// </summary>
    protected void SetUserInfo(bool value)
    {
        if (value)
        {
            if (UserInfo.Current != null)
            {
                UserInfo.Current.Show(userInfoParams);
            }
        }
        else
        {
            if (UserInfo.Current != null)
            {
                UserInfo.Current.Hide(userInfoParams);
            }
        }
    }

    protected void SetAnimInfo(PopupPanelAnimInfo info)
    {
        // Stopping first lets any pending done hook see the outgoing info, for example its
        // popupPanelType in the cache check, before it is replaced.
        this.StopAnim();

        _popupPanelAnimInfo = info;
    }

    public delegate void OnDoneHandler();
}
