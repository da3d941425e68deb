/*
 * Naming popup for an object whose name key arrives as the show data. It fills the title and any
 * existing name, slides the input content to the end holder and focuses the field. Submitting a
 * non-empty name stores it on the user. Tracking records showing, submitting and closing as
 * actions 0, 1 and 2, with _v3 marking whether a name already existed.
 */
using DG.Tweening;
using QuabeRex.Actions;
using QuabeRex.Utils;
using RSG;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InputNameBox : PopupPanel
{
    public GameObject inputContent;
    public GameObject closeButton;
    public Transform startHolder;
    public Transform endHolder;
    public UITextLanguage titleText;
    public InputField input;
    MTActionState _action;
    bool _isInput;
    string _objName;
    string _v3;

    protected override void OnShowEffectStart()
    {
        Show(_popupPanelAnimInfo.data as string);
        // The move handle is cleared when the move ends, so OnHideEffectStart stops the move only
        // while it is still running.
        _action = inputContent.RunActions(
        new MTMoveTo(0.3f, endHolder.localPosition),
        new MTCallFunc(() => { _action = null; }));
        base.OnShowEffectStart();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        input.ActivateInputField();
    }

    IEnumerator CheckFocused()
    {
        while (true)
        {
            if (!input.isFocused)
            {
                input.ActivateInputField();
            }
            yield return null;
        }
    }

    protected override void OnHideEffectStart()
    {
        QuabeRex.Actions.MTActionManager.StopAction(_action);
        base.OnHideEffectStart();
    }

    public void Show(string objName)
    {
        _objName = objName;
        titleText.langKeyTail = objName;
        UserModel user = MapManager.Current.User;
        if (user.HasObjectName(_objName))
        {
            // The close button appears only when the object already has a name, so the first
            // naming offers no close button.
            closeButton.SetActive(true);
            input.text = user.GetObjectName(_objName);
        }
        else
        {
            closeButton.SetActive(false);
        }
        QuabeRex.EventManager.ExecuteEvent("InputNamePanelShowed");
        _v3 = user.HasObjectName(_objName) ? "1" : "0";
        Tracker.Instance.Track("enterName", _objName, "0", _v3);
    }

    public void Hide()
    {
        PopupPanelManager.Current.HideInputNameBox(this);
    }

    public override bool CanEscape()
    {
        return true;
    }

    public void OnClick()
    {
        // An empty name is ignored and the box stays open.
        if (string.IsNullOrEmpty(input.text))
        {
            return;
        }
        Tracker.Instance.Track("enterName", _objName, "1", _v3, input.text);
        MapManager.Current.User.SetObjectName(_objName, input.text);
        Hide();
    }

    public void OnClose()
    {
        Tracker.Instance.Track("enterName", _objName, "2", _v3);
        Hide();
    }
}
