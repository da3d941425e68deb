/*
 * Editor panel with a back button that reacts to skin-edit requests sent through
 * SkinCustomizePanel.UpdateEditerSkinEvent. UpdateEditerSkin stores the request, and UpdateView
 * decides the next step. With a skin id it hides the back button and opens SkinCustomizePanel;
 * without one it shows the back button or returns to the status saved when the request came in.
 * ActiveUpdateEvent reports whether the back button is active.
 */
using UnityEngine;
using QuabeRex;

public class MapUIEditer : MapUIBase
{
    public UIElementEffect backButton;

    private string _currId;
    private SkinCustomizePanelEntry _currEntry;
    private int _selectedIndex;
    public static string ActiveUpdateEvent = "MapUIEditerActiveUpdate";
    private bool _allowCancel = true;
    /// <summary>
    /// Status to go back to after an edit; Editer means nothing is saved.
    /// </summary>
    private HopEnvStatus _backStatus = HopEnvStatus.Editer;

    protected override void Awake()
    {
        base.Awake();
        backButton.actionFinishCallback += BackButtonActionFinishCallback;
        EventManager.RegisterEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
    }

    public override void Show()
    {
        base.Show();
        UpdateView();
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        // The back button's hide animation time becomes the delay before the panel finishes
        // hiding.
        float delay = backButton.HideAnim();
        EventManager.ExecuteEvent<bool>(ActiveUpdateEvent, false);

        Hide(delay, status, cutscene, type);
    }

    public void UpdateEditerSkin(string id, SkinCustomizePanelEntry entry, int selectedIndex, bool allowCancel = true)
    {
        if (!string.IsNullOrEmpty(id))
        {
            _backStatus = HopEnvController.Current.Status;
        }

        _currId = id;
        _currEntry = entry;
        _selectedIndex = selectedIndex;
        _allowCancel = allowCancel;
        // While the back button animates, the request is only stored, and the action finish
        // callback runs UpdateView afterwards.
        if (backButton.IsShowAction || backButton.IsHideAction)
        {
            return;
        }
        UpdateView();
    }

    private void BackButtonActionFinishCallback(bool interrupt)
    {
        if (!interrupt)
        {
            if (backButton.IsShowAction || backButton.IsHideAction)
            {
                UpdateView();
            }
        }
    }

    private void UpdateView()
    {
        if (!IsActive())
        {
            return;
        }

        if (backButton.effectView.gameObject.activeSelf)
        {
            if (!string.IsNullOrEmpty(_currId))
            {
                backButton.HideAnim();
                EventManager.ExecuteEvent<bool>(ActiveUpdateEvent, false);
            }
            else
            {
                // When the button is already shown and no id is pending, the view is reported as
                // shown under this GameObject's name.
                EventManager.ExecuteEvent<string>("UI_VIEW_SHOW_FINISHED", gameObject.name);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(_currId))
            {
                // Restores the status that was current when the skin id arrived, then clears the
                // saved status.
                if (_backStatus != HopEnvStatus.Editer)
                {
                    HopEnvController.Current.Status = _backStatus;
                    _backStatus = HopEnvStatus.Editer;
                }
                else
                {
                    backButton.ShowAnim();
                    EventManager.ExecuteEvent<bool>(ActiveUpdateEvent, true);
                }
            }
            else
            {
                SkinCustomizePanel.Current.Show(_currId, _allowCancel, _currEntry, _selectedIndex);
            }
        }
    }

    public void OnBackClick()
    {
        SoundManager.Instance.ButtonOff();
        // Plays no cutscene; the panel returns to the previous environment status.
        Hide(HopEnvController.Current.LastStatus, string.Empty, CutsceneStartType.None);
    }
}
