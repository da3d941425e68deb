/*
 * Shows a map marker for the task whose id matches the object's name, visible only while that task
 * is in Build status, the environment status is Normal and no overlay box is open. Awake
 * subscribes to overlay, environment-status, user-task and camera-zoom events, and OnDestroy
 * removes the same handlers. All but zoom go through UpdateActive, while zoom rescales the marker.
 * Each frame the countdown refreshes while the building child is shown. Clicking on the user's own
 * map either opens a speed-up box or completes the task.
 */
using System;
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine.UI;

public class MapBuildingInfoObject : MonoBehaviour {
    public static float minScale = 1.0f;
    public static float maxScale = 2.0f;

    public string           id;

    public GameObject  finished;
    public GameObject  building;

    void Awake() {
        // The object's name is the lookup key for both TaskInfo and TaskItem.
        id = gameObject.name;

        EventTriggerListener eventTriggerListener = EventTriggerListener.Get(gameObject);
        eventTriggerListener.onClick += OnClick;

        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);

        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);

        EventManager.RegisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);

        UpdateActive();
    }

    private void Update()
    {
        // Once building is hidden, per-frame refresh stops, so finished stays shown until
        // UpdateActive runs again.
        if(building.activeSelf)
        {
            UpdateView();
        }
    }

    private void OnDestroy() {
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);

        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);

        EventManager.UnregisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
    }

    public void OnOrthographicUpdate()
    {
        if(MapManager.Current != null)
        {
            // With percent 0.5: (2 - 1) * 0.5 + 1 = 1.5 scale.
            transform.localScale = Vector3.one * ((maxScale - minScale) * MapManager.Current.mapCamera.CurrOrthographicSizePercent() + minScale);
        }
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status) {
        UpdateActive();
    }

    public void OnUIBoxOverlayInfoChangedEvent() {
        UpdateActive();
    }

    public void OnUserTaskChanged(object value) {
        UpdateActive();
    }

    private void UpdateActive() {
        // Leaves the current active state untouched until both controllers exist.
        if(HopEnvController.Current == null || MapManager.Current == null) return;
        if (HopEnvController.Current.Status != HopEnvStatus.Normal || UIBoxOverlay.HasBox()) {
            gameObject.SetActive(false);
            return;
        }

        TaskInfo taskInfo = MapManager.Current.User.GetTaskInfo(id);
        TaskItem taskItem = TaskConfig.Current.GetItem(id);
        if(taskItem != null && taskInfo.Status == TaskStatus.Build) {
            gameObject.SetActive(true);
            UpdateView();
        } else {
            gameObject.SetActive(false);
        }
    }

    private void UpdateView()
    {
        TaskInfo taskInfo = MapManager.Current.User.GetTaskInfo(id);
        TaskItem taskItem = TaskConfig.Current.GetItem(id);
        if(taskItem != null && taskInfo.Status == TaskStatus.Build) {
            // Remaining time is start plus duration minus now; start 1000, buildTime 300, now 1200
            // gives 100.
            long time = taskInfo.SBuildTime + taskItem.buildTime - TimeUtil.GetUTCTimestamp(true);
            // buildFree keeps the countdown child visible even after the time runs out.
            building.SetActive(time > 0 || taskItem.buildFree);
            finished.SetActive(!building.gameObject.activeSelf);

            if(building.activeSelf) {
                // Clamps to zero so an expired buildFree task shows zero instead of a negative
                // time.
                building.GetComponentInChildren<Text>().text = StringUtil.FormatTime(Math.Max(0, (int)time));
            }
        }
    }

    private void OnClick(GameObject obj) {
        // Clicks are ignored while a blocking cutscene is active.
        if(CutsceneManager.Current != null && CutsceneManager.Current.Has(CutsceneStartType.Block)) return;
        
        if(MapManager.Current.IsSelfMap()) {
            if(building.activeSelf) {
                PopupPanelManager.Current.ShowTimeSpeedUpBox(id, PopupPanelWayType.Normal, null);
            } else {
                TaskInfo taskInfo = MapManager.Current.User.GetTaskInfo(id);
                taskInfo.SetStatus(TaskStatus.Finish, true);
                CutsceneManager.Current.Play(TaskConfig.Current.GetItem(id).GetEndBuildCutsceneIdPath(), CutsceneStartType.Task, true, false);
            }
        }
    }
}
