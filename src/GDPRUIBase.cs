/*
 * Base class for the consent dialogs: it opens and closes a view with a scale animation and
 * ignores requests while either animation is running. The two flags are set by the start hooks and
 * cleared by the end hooks, which the curve triggers through its end callback. Subclasses that
 * override these hooks need to call the base versions, or the flags stay set and the view stops
 * responding. Escape closes an idle view when CanEscape allows it.
 */
using UnityEngine;

public abstract class GDPRUIBase : MonoBehaviour, IEscape
{
    public bool autoPlayUIEffectAnim;

    UIElementEffect[] _uiEffects;
    CurveTemplate _popupJellyCurve;

    public Transform mainContent;

    private bool _isShowing = false;
    private bool _isHiding = false;

    public abstract bool CanEscape();

    protected void Update()
    {
        if (!_isShowing && !_isHiding && Input.GetKeyUp(KeyCode.Escape) && CanEscape())
        {
            CloseView();
        }
    }

    public void OpenView()
    {
        if (_isShowing || _isHiding)
        {
            return;
        }

        gameObject.SetActive(true);
        OnShowEffectStart();

        if (autoPlayUIEffectAnim)
        {
            // Child effects are looked up again on each open, so children added later are
            // included.
            _uiEffects = gameObject.GetComponentsInChildren<UIElementEffect>();

            for (int i = 0; i < _uiEffects.Length; ++i)
            {
                _uiEffects[i].ShowAnim();
            }
        }

        // Resets the scale before the curve takes over the content.
        mainContent.localScale = Vector3.one;

        // Each open and each close creates a new curve object from the prefab under
        // Resources/CurveTemplate.
        _popupJellyCurve = LoadCurve("popupJellyCurve_in");
        _popupJellyCurve.info.duration = 0.85f;
        _popupJellyCurve.target = mainContent;
        // When the curve finishes, it calls OnShowEffectEnd, which clears the showing flag.
        _popupJellyCurve.endCallBack = OnShowEffectEnd;
        _popupJellyCurve.isExecute = true;
    }

    public void CloseView()
    {
        if (_isShowing || _isHiding)
        {
            return;
        }

        OnHideEffectStart();

        if (autoPlayUIEffectAnim)
        {
            _uiEffects = gameObject.GetComponentsInChildren<UIElementEffect>();

            for (int i = 0; i < _uiEffects.Length; ++i)
            {
                _uiEffects[i].HideAnim();
            }
        }

        _popupJellyCurve = LoadCurve("popupJellyCurve_out");
        _popupJellyCurve.info.duration = 0.45f;
        _popupJellyCurve.target = mainContent;
        // When the curve finishes, it calls OnHideEffectEnd, which deactivates the view.
        _popupJellyCurve.endCallBack = OnHideEffectEnd;
        _popupJellyCurve.isExecute = true;
    }

    private CurveTemplate LoadCurve(string name)
    {
        var go_prefab = Resources.Load<GameObject>("CurveTemplate/" + name);
        var go = GameObject.Instantiate<GameObject>(go_prefab);
        go.name = name;
        return go.GetComponent<CurveTemplate>();
    }

    protected virtual void OnShowEffectStart()
    {
        _isShowing = true;
    }

    protected virtual void OnShowEffectEnd()
    {
        _isShowing = false;
    }

    protected virtual void OnHideEffectStart()
    {
        _isHiding = true;
    }

    protected virtual void OnHideEffectEnd()
    {
        _isHiding = false;
        this.gameObject.SetActive(false);
    }
}
