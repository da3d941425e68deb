/// <summary>
/// The panel that tells the player an update brought new map tasks. Show opens it once after the
/// task table grew since the player last saw it (the count of tasks seen is kept in the player's
/// prefs; the first run only records it).
/// </summary>
public class TaskUpdateShow : PopupPanel
{
    private const string SEEN_TASK_COUNT_KEY = "TaskUpdateShow.SeenTaskCount";

    /// <summary>True when the panel is shown.</summary>
    public static bool Show()
    {
        int count = TaskConfig.Current.items.Count;
        int seen = MTPlayerPrefs.GetInt(SEEN_TASK_COUNT_KEY, 0);
        if (count == seen)
        {
            return false;
        }
        MTPlayerPrefs.SetInt(SEEN_TASK_COUNT_KEY, count);
        if (seen == 0 || count < seen)
        {
            return false;
        }
        PopupPanelManager.Current.ShowTaskUpdateUI();
        return true;
    }

    public void Close()
    {
        PopupPanelManager.Current.HideTaskUpdateUI(this, PopupPanelCloseType.Close);
    }
}
