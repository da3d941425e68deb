/*
 * Generic base for UI widgets that show one model property. It subscribes to the model binder
 * under the key a subclass supplies, and it redraws through the subclass's UpdateView whenever
 * that key changes. An optional UIElementEffect on the same GameObject plays the show and hide
 * animations. The effect's position offset is removed when working out where flying items should
 * land. Delay callbacks and flags from PropertyView are exposed through ICommonPropertyView.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public abstract class CommonPropertyView<T> : PropertyView<T>, ICommonPropertyView
{
    [SerializeField]
    protected UIElementEffect _effectView;
    public Transform icon;

    public abstract void UpdateView();
    public abstract string GetPropertyKey();
    public abstract CommonPropertyViewType GetPropertyViewType();

    /// <summary>
    /// Assigning adds the handler to the underlying delegate instead of replacing it, and null is
    /// ignored, so handlers cannot be cleared through this property.
    /// </summary>
    public System.Action OnDelayInfoChangedEvent
    {
        get { return onDelayInfoChanged; }
        set { if (value != null) { onDelayInfoChanged += value; } }
    }
    public System.Action OnDelayCompleteEvent
    {
        get { return onDelayComplete; }
        set { if (value != null) { onDelayComplete += value; } }
    }

    /// <summary>
    /// GetPropertyKey must return the same key here and in OnDestroy, or the unbind misses the
    /// handler. The serialized _effectView is overwritten by whatever UIElementEffect sits on this
    /// GameObject, which may be null.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ModelBinder.BindProp(GetPropertyKey(), OnInfoChanged);
        _effectView = GetComponent<UIElementEffect>();
        if (_effectView != null)
        {
            _effectView.actionFinishCallback += EffectActionFinishCallback;
        }
        UpdateView();
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp(GetPropertyKey(), OnInfoChanged);
        if(_effectView != null)
        {
            _effectView.actionFinishCallback -= EffectActionFinishCallback;
        }
        base.OnDestroy();
    }

    protected void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    /// <summary>
    /// The model has already spent the value; the view shows the lowered count.
    /// </summary>
    public void Decrease(T value)
    {
        // The value argument is not read; the count is redrawn from current model state.
        UpdateView();
    }

    #region  Ui Animation
    public void PlayShowAnim()
    {
        if (_effectView != null)
        {
            _effectView.ShowAnim();
        }
    }

    public void PlayHideAnim()
    {
        if (_effectView != null)
        {
            _effectView.HideAnim();
        }
    }

    protected virtual void EffectActionFinishCallback(bool interrupt)
    {

    }

    /// <summary>
    /// Subtracts the effect's displacement (current minus original local position) from the icon's
    /// local position, then converts through the icon's parent to world space. Example: icon local
    /// (10,0), effect original (0,0) and current (0,30) give local (10,-30) before TransformPoint.
    /// </summary>
    public Vector3 GetPropFlyTargetPos()
    {
        Vector3 localPos = icon.localPosition;
        if (_effectView != null)
        {
            localPos -= (_effectView.EffectViewCurrLocalPosition - _effectView.EffectViewOriginalLocalPosition);
        }
        return icon.parent.TransformPoint(localPos);
    }

    #endregion

    bool ICommonPropertyView.HasDelayInfo
    {
        get { return HasDelayInfo; }
    }
    bool ICommonPropertyView.HasDelayShow
    {
        get { return HasDelayShow; }
    }
}
