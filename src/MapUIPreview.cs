/*
 * Drives the map scene's preview overlay around one back button: Show plays its show animation, a
 * back click plays its hide animation, and when either animation finishes uninterrupted the view
 * raises ActiveUpdateEvent with whether the button's effect view is still active, restoring the
 * environment status when it is not.
 */
using UnityEngine;

/// <summary>
/// MapScene의 UI영역의 미리보기 UI입니다.
/// </summary>
public class MapUIPreview : MapUIBase
{
    public UIElementEffect backButton;

    /// <summary>
    /// Written to HopEnvController.Current.Status once the button's effect view is inactive, then
    /// reset to Preview.
    /// </summary>
    private HopEnvStatus _backStatus = HopEnvStatus.Preview;
    //-------------------------------------------------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();
        backButton.actionFinishCallback += BackButtonActionFinishCallback;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Show()
    {
        base.Show();
        backButton.ShowAnim();
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        // The duration returned by HideAnim is handed to the base Hide overload together with the
        // requested status and cutscene.
        float animTime = backButton.HideAnim();
        QuabeRex.EventManager.ExecuteEvent(ActiveUpdateEvent, false);
        Hide(animTime, status, cutscene, type);
    }

    private void BackButtonActionFinishCallback(bool interrupt)
    {
        // Interrupted animations are ignored, so only a completed show or hide refreshes the view.
        if (interrupt == false)
        {
            if (backButton.IsShowAction || backButton.IsHideAction)
            {
                UpdateView();
            }
        }
    }

    /// <summary>
    /// 뷰 갱신.
    /// </summary>
    private void UpdateView()
    {
        if (IsActive() == false)
        {
            return;
        }

        if (backButton.effectView.gameObject.activeSelf == true)
        {
            QuabeRex.EventManager.ExecuteEvent(MapUIPreview.ActiveUpdateEvent, true);
        }
        else
        {
            HopEnvController.Current.Status = _backStatus;
            _backStatus = HopEnvStatus.Preview;
            QuabeRex.EventManager.ExecuteEvent(MapUIPreview.ActiveUpdateEvent, false);
        }
    }

    /// <summary>
    /// 돌아가기 선택.
    /// </summary>
    public void OnBackClick()
    {
        SoundManager.Instance.ButtonOff();
        Hide(HopEnvStatus.Normal, string.Empty, CutsceneStartType.None);
    }

    /// <summary>
    /// Event name raised with a bool flag.
    /// </summary>
    public static string ActiveUpdateEvent = "MapUIPreviewActiveUpdate";
    //-------------------------------------------------------------------------------------------------------------------
}
