using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One player's state of a map task (UserModel.GetTaskInfo). A task opens (Active) when every task
/// of its TaskConfig "active" list is finished (OpenIfReady): one with no such list as soon as the
/// player's tasks are listed, others when the last of them finishes. Starting a timed task puts it
/// in Build from SBuildTime on. The events go out for the player of this device only.
/// </summary>
public class TaskInfo
{
    /// <summary>Sent with the task's id when it is finished.</summary>
    public const string FinishTaskEvent = "TaskInfo.FinishTaskEvent";
    /// <summary>Sent with the task's id when it opens.</summary>
    public const string NewTaskEvent = "TaskInfo.NewTaskEvent";

    private readonly UserModel _user;
    private readonly string _id;
    private TaskStatus _status;

    /// <summary>UTC seconds when the building began.</summary>
    public long SBuildTime;

    public TaskInfo(UserModel user, string id)
    {
        _user = user;
        _id = id;
        _status = TaskStatus.Lock;
    }

    public string Id
    {
        get { return _id; }
    }

    public TaskStatus Status
    {
        get { return _status; }
    }

    /// <summary>
    /// Moves the task to status; with notify the player's task listeners hear of it. Finishing
    /// opens each waiting task whose other needed tasks are finished too.
    /// </summary>
    public void SetStatus(TaskStatus status, bool notify)
    {
        if (_status == status)
        {
            return;
        }
        _status = status;
        _user.SyncIsDirty = true;
        bool send = notify && _user.CurrUser;
        if (status == TaskStatus.Finish)
        {
            if (send)
            {
                EventManager.ExecuteEvent<string>(FinishTaskEvent, _id);
                // the event (EventConfig) that this task completes plays after the task's cutscene
                EventCutsceneTrigger.Current.OnComplete(_id);
            }
            List<string> effects = TaskConfig.Current.GetEffectItems(_id);
            if (effects != null)
            {
                for (int i = 0; i < effects.Count; i++)
                {
                    _user.GetTaskInfo(effects[i]).OpenIfReady(notify);
                }
            }
        }
        if (send)
        {
            ModelBinder.OnPropChanged(ModelPropKey.UserTask.ToString(), _id);
        }
    }

    /// <summary>
    /// Opens the task when it is locked and every task it waits for is finished; true when it
    /// opened.
    /// </summary>
    public bool OpenIfReady(bool notify)
    {
        TaskItem item = TaskConfig.Current.GetItem(_id);
        if (_status != TaskStatus.Lock || item == null || !_user.IsAllActive(item.activeTaskArr, null))
        {
            return false;
        }
        _status = TaskStatus.Active;
        _user.SyncIsDirty = true;
        if (notify && _user.CurrUser)
        {
            EventManager.ExecuteEvent<string>(NewTaskEvent, _id);
        }
        return true;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("status", (int)_status);
        json.Set("sBuildTime", SBuildTime);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        if (json == null)
        {
            return;
        }
        _status = (TaskStatus)json.GetInt("status", (int)_status);
        SBuildTime = json.GetLong("sBuildTime", SBuildTime);
    }
}
