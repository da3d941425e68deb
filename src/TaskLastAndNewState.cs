using System.Collections.Generic;

/// <summary>
/// What the last finish of a task changed, kept until the task list has shown it: the task just
/// finished (LastCompleteTask, and lastCompleteTaskNotNull, which a clear leaves), its place in
/// the list (LastCompleteTaskUiIndex, -1 for none) and the tasks it opened (NewUnlockedTask).
/// </summary>
public class TaskLastAndNewState
{
    public string LastCompleteTask = string.Empty;
    public string lastCompleteTaskNotNull = string.Empty;
    public int LastCompleteTaskUiIndex = -1;
    public List<string> NewUnlockedTask = new List<string>();

    public void ClearTaskLastAndNewState()
    {
        LastCompleteTask = string.Empty;
        LastCompleteTaskUiIndex = -1;
        NewUnlockedTask.Clear();
    }

    public void AddNewUnlockedTask(string taskId)
    {
        if (!NewUnlockedTask.Contains(taskId))
        {
            NewUnlockedTask.Add(taskId);
        }
    }

    /// <summary>True while the task list still has a finish or newly opened tasks to animate.</summary>
    public bool WillHasAnimation()
    {
        return !string.IsNullOrEmpty(LastCompleteTask) || NewUnlockedTask.Count > 0;
    }

    public TaskLastAndNewState Copy()
    {
        var copy = new TaskLastAndNewState();
        copy.LastCompleteTask = LastCompleteTask;
        copy.lastCompleteTaskNotNull = lastCompleteTaskNotNull;
        copy.LastCompleteTaskUiIndex = LastCompleteTaskUiIndex;
        copy.NewUnlockedTask.AddRange(NewUnlockedTask);
        return copy;
    }
}
