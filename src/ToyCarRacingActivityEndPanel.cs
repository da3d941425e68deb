/*
 * Runs an end-of-race popup as a sequence: when the show effect starts, the panel takes an
 * optional close callback from the popup data, hides its text and plays the "in" clip. When that
 * clip ends, the text is typed out, then closing is allowed and the continue text fades in. An
 * overlay click or escape plays the "out" clip, then asks the popup manager to hide this panel,
 * and the callback runs once hiding finishes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ToyCarRacingActivityEndPanel : PopupPanel {
#region serialization
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private TextTyper _textTyper;

    [SerializeField]
    private GameObject _continueText;
#endregion

    private System.Action _onClose = null;

    private bool _canClose = false;

    private float _childrenMoveDuration = 0.3f;

    private void Show() {
        string showType = "in";
        _animator.Play(showType);

        float duration = _animator.GetClipDuration(showType);
        // Invoke finds the method by this name string, so renaming OnShowDone without updating it
        // means typing never starts.
        Invoke("OnShowDone", duration);
    }

    private void OnShowDone() {
        _textTyper.onTypeDone = OnTypeDone;
        _textTyper.TypeShow();
    }

    private void OnTypeDone() {
        _canClose = true;

        _continueText.RunAction(new MTFadeIn(0.2f));
    }

    private void TryClose() {
        if (!_canClose) { return; }

        Close();
    }

    private void Close() {
        // Clearing the flag first makes later clicks during the out clip do nothing, so it plays
        // only once.
        _canClose = false;

        string showType = "out";
        _animator.Play(showType);

        float duration = _animator.GetClipDuration(showType);
        Invoke("OnCloseDone", duration);
    }

    private void OnCloseDone() {
        if (PopupPanelManager.Current != null) {
            PopupPanelManager.Current.HideToyCarRacingEndPanel(this);
        }
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType) {
        return PopupEffectType.NONE;
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        if (_popupPanelAnimInfo.data != null) {
            // Data that is not an Action becomes null, so no close callback runs.
            _onClose = _popupPanelAnimInfo.data as System.Action;
        }

        Show();

        //隐藏一些动画初始不用看到的东西
        _textTyper.HideText();

        CanvasGroup group = _continueText.GetComponent<CanvasGroup>();
        group.alpha = 0f;
    }

    protected override void OnHideEffectDone() {
        base.OnHideEffectDone();

        if (_onClose != null) {
            _onClose();
        }
    }

    public override void BoxOverlayClick() {
        TryClose();
    }

    public override bool CanEscape() {
        //还处于打字中
        if (!_canClose) {
            // While typing, escape is reported as handled without closing; once closable, the base
            // class decides.
            return true;
        }
        
        if (base.CanEscape()) {
            Close();

            return true;
        }

        return false;
    }
}
