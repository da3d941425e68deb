/*
 * Decides when the rating box should pop up by setting flags on the user's RateStatus. A change of
 * the user level while the max level is 47 arms a trigger for any finished task; a finished room
 * other than the entrance, the named task, or any task while armed sets NeedPopUpBox. Both the
 * room and task paths require more than 20 hours since install and a RateStatus.Times of 0.
 * ShouldPopupBox consumes the flag, clears both flags and shows the box.
 */
using UnityEngine;
public class EvaluationBoxAutoShowChecker
{
    const int LEVEL_FLAG = 47;
    const string TRIGGER_TASK = "T_BedroomTakeanap";
    const int HOURS_FLAG = 20;

    /// <summary>
    /// Binds the user level property and subscribes to the task-finished and room-completed events;
    /// no flag is set before this call.
    /// </summary>
    public void Register()
    {
        QuabeRex.ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), HandleLevelFinished);
        QuabeRex.EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
        QuabeRex.EventManager.RegisterEvent<string>("RoomCompleted", HandleRoomFinished);
    }

    private bool HasPlayedGameForCertainHours()
    {
        if (QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User != null)
        {
            int now = (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
            int timeLeft = now - QuabeRex.Singleton<GameManager>.Instance.User.InstallTime;
            // The threshold is 20 * 3600 = 72000 seconds after InstallTime.
            if (timeLeft > HOURS_FLAG * 3600)
            {
                return true;
            }
        }
        return false;
    }

    private void HandleLevelFinished(object value)
    {
        // The trigger is armed only when the max level equals 47 at the moment the level property
        // changes.
        if (QuabeRex.Singleton<GameManager>.Instance != null
         && QuabeRex.Singleton<GameManager>.Instance.User != null

         && QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel == LEVEL_FLAG)
        {
            QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.TriggerOnAnyTaskFinished = true;
        }
    }

    private void HandleRoomFinished(string areaKey)
    {
        if (areaKey == "Name.Entrance")
        {
            return;

        }
        if (!HasPlayedGameForCertainHours())
        {
            return;
        }
        if (QuabeRex.Singleton<GameManager>.Instance != null
         && QuabeRex.Singleton<GameManager>.Instance.User != null)
        {

            if (QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.Times > 0)
            {
                return;
            }
            QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.NeedPopUpBox = true;
        }
    }

    private void HandleTaskFinished(string taskId)
    {
        if (taskId == TRIGGER_TASK
                || QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.TriggerOnAnyTaskFinished)
        {
            if (!HasPlayedGameForCertainHours())
            {
                return;
            }

            if (QuabeRex.Singleton<GameManager>.Instance != null
                && QuabeRex.Singleton<GameManager>.Instance.User != null)
            {
                if (QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.Times > 0)
                {
                    return;
                }
                QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.NeedPopUpBox = true;
            }
        }
    }

    public bool ShouldPopupBox()
    {
        // Reading the flag consumes it: both flags are cleared before the box is shown, so it pops
        // once per trigger.
        if (QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.NeedPopUpBox)
        {
            QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.NeedPopUpBox = false;
            QuabeRex.Singleton<GameManager>.Instance.User.RateStatus.TriggerOnAnyTaskFinished = false;
            PopupPanelManager.Current.ShowEvaluationBox();
            return true;
        }
        return false;
    }

    public void Unregister()
    {
    }
}
