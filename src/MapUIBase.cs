/*
 * Base for map panels that belong to one HopEnvStatus. The panel activates and shows when the
 * status changes to its own, and Hide schedules a delayed finish that sets the next status, plays
 * a cutscene and deactivates the panel.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;

public class MapUIBase : MonoBehaviour
{
    public HopEnvStatus hopEnvStatus;

    private MTActionState _hideAction;

    /// <summary>
    /// A panel with a pending hide counts as inactive.
    /// </summary>
    public bool IsActive()
    {
        return gameObject.activeSelf && _hideAction == null;
    }

    public virtual void Show()
    {
        MTActionManager.StopAction(_hideAction);
        _hideAction = null;
    }

    public virtual void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        Hide(0f, status, cutscene, type);
    }

    /// <summary>
    /// An inactive panel finishes at once, without the delay.
    /// </summary>
    public virtual void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        if (gameObject.activeSelf)
        {
            _hideAction = MTActionManager.RunActions(
                new MTDelayTime(delay),
                new MTCallFunc(() => { HideFinish(status, cutscene, type); }));
        }
        else
        {
            HideFinish(status, cutscene, type);
        }
    }

    private void HideFinish(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        HopEnvController.Current.Status = status;
        CutsceneManager.Current.Play(cutscene, type, true, false);
        gameObject.SetActive(false);
        _hideAction = null;
    }

    public virtual void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        bool isOwnStatus = (status == hopEnvStatus);
        // Nothing changes when the panel is already in the wanted state. A pending hide makes
        // IsActive false, so the panel's own status reactivates it and cancels the hide through
        // Show.
        if (IsActive() == isOwnStatus)
        {
            return;
        }

        gameObject.SetActive(isOwnStatus);
        if (isOwnStatus)
        {
            Show();
        }
    }

    protected virtual void Awake()
    {
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    protected virtual void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }
}
