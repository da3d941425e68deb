using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The show, hide, breathe and "up" (selected) animations of a UI element, each a
/// UIElementEffectCurveTemplateAction played on effectView. actionFinishCallback gets whether the
/// show or hide was interrupted. The view's local position at Awake is its original position.
/// </summary>
public class UIElementEffect : MonoBehaviour
{
    public Transform effectView;
    public UIElementEffectCurveTemplateAction showAction;
    public UIElementEffectCurveTemplateAction hideAction;
    public UIElementEffectCurveTemplateAction breatheAction;
    /// <summary>Played when the element is set selectable.</summary>
    public UIElementEffectCurveTemplateAction upAction;
    /// <summary>Whether the element starts selectable (TryDefaultSelectedAction).</summary>
    public bool defaultSelected;

    public Action<bool> actionFinishCallback;

    private Vector3 _originalLocalPosition;
    private bool _isShowAction;
    private bool _isHideAction;

    public bool IsShowAction
    {
        get { return _isShowAction; }
    }

    public bool IsHideAction
    {
        get { return _isHideAction; }
    }

    public Vector3 EffectViewOriginalLocalPosition
    {
        get { return _originalLocalPosition; }
    }

    public Vector3 EffectViewCurrLocalPosition
    {
        get { return View.localPosition; }
    }

    private Transform View
    {
        get { return effectView != null ? effectView : transform; }
    }

    void Awake()
    {
        _originalLocalPosition = View.localPosition;
    }

    public void ShowAnim()
    {
        StopEffect();
        View.gameObject.SetActive(true);
        _isShowAction = true;
        // the listeners of the finish read IsShowAction / IsHideAction to tell which animation ended
        Play(showAction, interrupt =>
        {
            Finish(interrupt);
            _isShowAction = false;
        });
    }

    /// <summary>Starts the hide and returns how long it takes.</summary>
    public float HideAnim()
    {
        StopEffect();
        _isHideAction = true;
        return Play(hideAction, interrupt =>
        {
            if (!interrupt)
            {
                View.gameObject.SetActive(false);
            }
            Finish(interrupt);
            _isHideAction = false;
        });
    }

    public void ShowBreathe()
    {
        if (breatheAction != null)
        {
            breatheAction.StartAction(View, null);
        }
    }

    /// <summary>Plays the "up" animation when the element becomes selectable and makes its buttons answer or not.</summary>
    public void SetSelectable(bool selectable)
    {
        foreach (Selectable s in GetComponentsInChildren<Selectable>())
        {
            s.interactable = selectable;
        }
        if (selectable && upAction != null)
        {
            upAction.StartAction(View, null);
        }
    }

    public void TryDefaultSelectedAction()
    {
        if (defaultSelected)
        {
            SetSelectable(true);
        }
    }

    /// <summary>Stops every animation; a show or hide in progress ends as interrupted.</summary>
    public void StopEffect()
    {
        Stop(showAction);
        Stop(hideAction);
        Stop(breatheAction);
        Stop(upAction);
    }

    /// <summary>
    /// The element was moved to localPosition: the view's rest position follows it (a child view
    /// moved with its parent keeps its own local position).
    /// </summary>
    public void ChangePosition(Vector3 localPosition)
    {
        _originalLocalPosition = View == transform ? localPosition : View.localPosition;
    }

    /// <summary>Stops the animations and puts the view back where it was.</summary>
    public void Reset()
    {
        StopEffect();
        View.localPosition = _originalLocalPosition;
    }

    private float Play(UIElementEffectCurveTemplateAction action, Action<bool> finish)
    {
        if (action != null)
        {
            return action.StartAction(View, finish);
        }
        finish(false);
        return 0f;
    }

    private static void Stop(UIElementEffectCurveTemplateAction action)
    {
        if (action != null)
        {
            action.StopAction();
        }
    }

    private void Finish(bool interrupt)
    {
        if (actionFinishCallback != null)
        {
            actionFinishCallback(interrupt);
        }
    }
}
