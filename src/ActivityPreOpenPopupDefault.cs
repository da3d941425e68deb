/*
 * Popup shown before an activity opens. It lists up to three unlock conditions, for level, tasks
 * and open time, and shows a checkmark beside each one already met. When the show effect starts it
 * reads the activity type from the anim info. It closes at once unless the controller and config
 * exist, the activity is pre-started and at least one condition is configured. Otherwise it fills
 * the one-, two- or three-row template that matches the condition count. While open it listens for
 * the activity starting or closing and closes on either; ClosePanel and OnDestroy both
 * unsubscribe.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ActivityPreOpenPopupDefault : PopupPanel {

    public GameObject oneConditionContainer;
    public GameObject[] oneConditionCheckmarks;
    public Text[] oneConditionTexts;


    public GameObject twoConditionContainer;
    public GameObject[] twoConditionCheckmarks;
    public Text[] twoConditionTexts;

    public GameObject threeConditionContainer;
    public GameObject[] threeConditionCheckmarks;
    public Text[] threeConditionTexts;

    /// <summary>
    /// Each passed flag defaults to true, so a condition that is not configured counts as met.
    /// </summary>
    private bool _hasTimeCondition;
    private bool _isTimeConditionPassed = true;

    private bool _hasLevelCondition;
    private bool _isLevelConditionPassed = true;

    private bool _hasTaskCondition;
    private bool _isTaskConditionPassed = true;

    private int _conditionCount;

    private ActivityType _activityType;

    /// <summary>
    /// The activity type travels as an int in data. ClosePanel rebuilds the same info from
    /// _activityType to hide the popup.
    /// </summary>
    public static PopupPanelAnimInfo CreateAnimInfo(ActivityType activityType) {
        return new PopupPanelAnimInfo {
            popupPanelType = typeof(ActivityPreOpenPopupDefault),
            trackV1 = PopupPanelType.ActivityPreOpenUIDefault,
            url = "Popup/PreOpenEventPop",
            data = (int)activityType
        };
    }

    public static void CreateAndShow(ActivityType activityType) {
        // Does nothing when no popup manager exists.
        if (PopupPanelManager.Current != null) {
            var animInfo = CreateAnimInfo(activityType);
            PopupPanelManager.Current.ShowBox(animInfo);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", this.OnActivityStarted);
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        // Casts back the int that CreateAnimInfo stored.
        this._activityType = (ActivityType)_popupPanelAnimInfo.data;
        var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(this._activityType, false);
        if (controller == null) {
            this.ClosePanel();
            return;
        }

        var config = controller.GetConfig();
        if (config == null) {
            this.ClosePanel();
            return;
        }
        if (controller.GetPeriod() != ActivityPeriod.PreStarted) {
            this.ClosePanel();
            return;
        }

        // 判断条件数量，不同条件数量会使用不同UI模板
        if (config.OpenTime > 0) {
            ++this._conditionCount;
            this._hasTimeCondition = true;
            // A positive OpenTime counts as a condition; zero or less means none.
            this._isTimeConditionPassed = controller.GetIsTimeConditionPassed(config.OpenTime);
        }
        if (config.Level > 0) {
            ++this._conditionCount;
            this._hasLevelCondition = true;
            this._isLevelConditionPassed = controller.GetIsLevelConditionPassed(config.Level);
        }
        if (config.Tasks != null && config.Tasks.Length > 0) {
            ++this._conditionCount;
            this._hasTaskCondition = true;
            this._isTaskConditionPassed = controller.GetIsTaskConditionPassed(config.Tasks);
        }

        // A config with no conditions leaves nothing to list, so the popup closes.
        if (this._conditionCount == 0) {
            this.ClosePanel();
            return;
        }

        GameObject[] checkmarks = null;
        Text[] texts = null;

        // The count is 1 to 3 here, because only three checks can raise it. For example, Level 10
        // plus two tasks and no open time gives 2 and the two-row template.
        switch (this._conditionCount) {
            case 1:
                this.oneConditionContainer.SetActive(true);
                checkmarks = this.oneConditionCheckmarks;
                texts = this.oneConditionTexts;
                break;
            case 2:
                this.twoConditionContainer.SetActive(true);
                checkmarks = this.twoConditionCheckmarks;
                texts = this.twoConditionTexts;
                break;
            case 3:
                this.threeConditionContainer.SetActive(true);
                checkmarks = this.threeConditionCheckmarks;
                texts = this.threeConditionTexts;
                break;
        }

        if (checkmarks != null && texts != null) {
            int index = 0;
            // Rows are filled in a fixed order of level, then tasks, then time. For example, level
            // and time only puts level in row 0 and time in row 1.
            if (this._hasLevelCondition) {
                texts[index].text = LangConfig.Current.GetLangByKey("PreOpenEvent_Pop_ContentLevel", config.Level);
                checkmarks[index].SetActive(this._isLevelConditionPassed);
                ++index;
            }
            // Checking index against the count keeps the writes inside the rows the chosen
            // template provides.
            if (index < this._conditionCount && this._hasTaskCondition) {
                var taskNames = new string[config.Tasks.Length];
                for (int i = 0; i < taskNames.Length; i++) {
                    // Each task id is localized through the key "task.name.<id>", and the names
                    // are joined with commas.
                    taskNames[i] = LangConfig.Current.GetLangByKey($"task.name.{config.Tasks[i]}");
                }
                texts[index].text = LangConfig.Current.GetLangByKey("PreOpenEvent_Pop_ContentTask", string.Join(",", taskNames));
                checkmarks[index].SetActive(this._isTaskConditionPassed);
                ++index;
            }
            if (index < this._conditionCount && this._hasTimeCondition) {
                // OpenTime is read as a UTC timestamp and shown in device local time. Day, month,
                // hour and minute are padded to two digits, so 7 becomes "07"; the year is passed
                // unpadded.
                DateTime localOpenTime = QuabeRex.Utils.TimeUtil.FromUTCTimestamp(config.OpenTime).ToLocalTime();
                texts[index].text = LangConfig.Current.GetLangByKey("PreOpenEvent_Pop_ContentTime",
                                                                                string.Format("{0:D2}", localOpenTime.Day),
                                                                                string.Format("{0:D2}", localOpenTime.Month),
                                                                                localOpenTime.Year,
                                                                                string.Format("{0:D2}", localOpenTime.Hour),
                                                                                string.Format("{0:D2}", localOpenTime.Minute));
                checkmarks[index].SetActive(this._isTimeConditionPassed);
                ++index;
            }
        }

        // If the event starts or closes while the popup is open, the popup is out of date and
        // closes. These listeners are removed in ClosePanel and in OnDestroy.
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", this.OnActivityStarted);
        // This runs only after every early-close check has passed, so a popup that closed at once
        // never subscribes.
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
    }

    void OnActivityStarted(ActivityType activityType) {
        this.ClosePanel();
    }

    void OnActivityClosed(ActivityType activityType) {
        this.ClosePanel();
    }

    /// <summary>
    /// The IsHiding guard stops a second hide when an event and escape both arrive.
    /// </summary>
    public void ClosePanel() {
        if (!this.IsHiding()) {
            QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", this.OnActivityStarted);
            QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);

            var animInfo = CreateAnimInfo(this._activityType);
            HidePopupPanel(animInfo);
        }
    }

    public override bool CanEscape() {
        if (!base.CanEscape()) {
            return false;
        }

        this.ClosePanel();
        return true;
    }
}
