using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The map as the player goes through it: the task list from the home button, a task card's tap
/// (its cutscene played to the end), and the cheat panel.</summary>
internal static class MapPlayer
{
    internal static MapUITaskItem OpenTaskList()
    {
        Object.FindObjectOfType<MapUINormal>().OnHomeClick();
        World.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Task, 300);
        Frames.Run(60);
        return Object.FindObjectOfType<MapUITaskItem>();
    }

    /// <summary>Taps the list's first card and runs on until the map is back to its normal status (and stays so for
    /// 30 frames: an event that the task completes plays its cutscene a frame after the task's).</summary>
    internal static void DoFirstTask()
    {
        OpenTaskList().OnButtonClick();
        int quiet = 0;
        World.RunUntil(() => (quiet = HopEnvController.Current.Status == HopEnvStatus.Normal && MapManager.Current.User.taskLastAndNewState.LastCompleteTask != null
            && !CutsceneManager.Current.Has(CutsceneStartType.Block) ? quiet + 1 : 0) > 30, 900);
    }

    /// <summary>The cheat panel: input typed, its button clicked, the panel closed (unless the button closed it, e.g. Set
    /// Moves), frames run.</summary>
    internal static void Cheat(string input, string button, int frames = 60)
    {
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        Assert.True(InputFeed.Type("_inputField", input));
        Assert.True(InputFeed.Click(button));
        if (Object.FindObjectOfType<CheatPanel>() != null) Assert.True(InputFeed.Click("CheatPanel/closeButton"));
        Frames.Run(frames);
    }
}
