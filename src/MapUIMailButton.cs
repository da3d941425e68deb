/*
 * Shows the map's mail button and its new-mail marker. Visibility is re-evaluated on mail updates,
 * mail box closing, map changes, status changes and cutscene ends. The button shows only when mail
 * is unlocked, at least one mail exists and the status is Normal. A static Instance points to the
 * live button so other code can call ForceShow or ForceHide.
 */
using UnityEngine;
using QuabeRex;

public class MapUIMailButton : MonoBehaviour
{
    public static MapUIMailButton Instance;

    MapUINormal mapUINormal;
    GameObject content;
    GameObject tips;

    void Awake()
    {
        Instance = this;
        mapUINormal = GetComponentInParent<MapUINormal>();
        // Expects the content as the first child of this object and the marker as the second child
        // of the content.
        content = transform.GetChild(0).gameObject;
        tips = content.transform.GetChild(1).gameObject;
        EventManager.RegisterEvent("MailUpdateEvent", UpdateView);
        EventManager.RegisterEvent("MailBoxCloseEvent", UpdateView);
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, UpdateView);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent,OnCutsceneFinished);
    }

    void Start()
    {
        UpdateView();
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent("MailUpdateEvent", UpdateView);
        EventManager.UnregisterEvent("MailBoxCloseEvent", UpdateView);
        EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, UpdateView);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        Instance = null;
    }

    void UpdateView ()
    {
        if (!MailManager.current.IsUnLock() || MailManager.current.MailCount <= 0 || HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            ForceHide();
        } else
        {
            ForceShow();
        }
    }

    void OnHopEnvStatusChanged(HopEnvStatus envStatus)
    {
        UpdateView();
    }

    void OnCutsceneFinished(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        UpdateView();
    }

    public void OnMailClick()
    {
        // Hides the normal map HUD as the mail box opens.
        mapUINormal.PlayHideAnimation();
        MailManager.current.ShowMailBoxUI();
    }

    public void  ForceHide()
    {
        content.SetActive(false);
        tips.SetActive(false);
    }

    public void ForceShow()
    {
        content.SetActive(true);
        // The marker follows CheckHasNewMail each time the button is shown.
        tips.SetActive(MailManager.current.CheckHasNewMail());
    }
}
