/*
 * Popup that collects written feedback after a rating. When its show effect starts, it slides the
 * input area to _endHolder's position and reports an evaluation event; when the show effect
 * finishes, it focuses the input. Confirming or escaping closes the box, and non-empty text makes
 * a success alert appear after the hide effect finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class RatingGameFeedbackBox : PopupPanel
{
    [SerializeField]
    public InputField _input;
    [SerializeField]
    public Transform _endHolder;
    [SerializeField]
    public GameObject _inputContent;

    private MTActionState _action;
    private bool _tellUserSendSucc;
    public static int ratingStars;

    protected override void OnShowEffectStart()
    {
        // _action is non-null only while the 0.3 second move runs; the final callback clears it.
        _action = _inputContent.RunActions(
            new MTMoveTo(0.3f, _endHolder.localPosition, false),
            new MTCallFunc(()=>{
                _action = null;
            })
        );
        base.OnShowEffectStart();
        // -------------------- 数据上报 -------------------//
        Tracker.Instance.TrackEvaluation(0);
    }

    /// <summary>
    /// While it runs, this reactivates the input on any frame it has lost focus; it never ends on
    /// its own.
    /// </summary>
    IEnumerator CheckFocused()
    {
        while (true)
        {
            if (!_input.isFocused)
            {
                _input.ActivateInputField();
            }
            yield return null;
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // When escape is allowed, the box closes itself and reports the key as handled.
        OnClose();
        return true;
    }
    
    public void OnClose()
    {
        PopupPanelManager.Current.HideRatingGameFeedbackBox(this);
    }


    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        _input.ActivateInputField();
    }

    public void OnConfirm(){
        string content = _input.text;
        OnClose();
        // Empty text closes the box without the success alert.
        if(!string.IsNullOrEmpty(content))
        {
            _tellUserSendSucc = true;
        }
    }

    /// <summary>
    /// 隐藏效果过程完毕
    /// </summary>
    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        if (_tellUserSendSucc)
        {
            // Cleared first so each confirm produces at most one alert.
            _tellUserSendSucc = false;
            string msg = LangConfig.Current.GetLangByKey("Rating.ratingsendSucc", new object[0]);

            AlertInfo info = new AlertInfo();
            info.content = msg;
            
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_RatingSendSucc, info, AlertType.OK);
        }
    }
}
