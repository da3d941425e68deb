using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The map as the player goes through it: the task list from the home button, a task card's tap
/// (its cutscene played to the end), and level 1 won by one drag for a star.</summary>
internal static class MapPlayer
{
    internal static MapUITaskItem OpenTaskList()
    {
        Object.FindObjectOfType<MapUINormal>().OnHomeClick();
        for (int i = 0; i < 300 && HopEnvController.Current.Status != HopEnvStatus.Task; i++) Frames.Run(1);
        Frames.Run(60);
        return Object.FindObjectOfType<MapUITaskItem>();
    }

    /// <summary>Taps the list's first card and runs on until the map is back to its normal status.</summary>
    internal static void DoFirstTask()
    {
        OpenTaskList().OnButtonClick();
        for (int i = 0; i < 900 && !(HopEnvController.Current.Status == HopEnvStatus.Normal && MapManager.Current.User.taskLastAndNewState.LastCompleteTask != null
            && !CutsceneManager.Current.Has(CutsceneStartType.Block)); i++) Frames.Run(1);
        Frames.Run(30);
    }

    internal static void WinLevelOne()
    {
        Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Object.FindObjectOfType<LevelStart>().OnPlay();
        for (int i = 0; i < 600 && LevelController.Current == null; i++) Frames.Run(1);
        LevelController level = LevelController.Current;
        for (int i = 0; i < 900 && !(level.PlayStep == LevelPlayStep.Playing && level.IsOperatable()); i++) Frames.Run(1);
        // a swap that matches reds, the level's target (LevelEndTests' swap)
        SwapablePair pick = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange).Find(pair => IsRed(pair.activeMatchInfo) || IsRed(pair.passiveMatchInfo));
        Vector3 from = ScreenPointOf(level, pick.activeCell), to = ScreenPointOf(level, pick.passiveCell);
        InputFeed.Drag(from.x, from.y, to.x, to.y);
        for (int i = 0; i < 900 && Object.FindObjectOfType<UILevelReward>() == null; i++) Frames.Run(1);
        Object.FindObjectOfType<UILevelReward>().OnClick();
        for (int i = 0; i < 900 && !(Scenes.ActiveName == "MapScene" && GameManager.Instance.isMapScene() && MapManager.Current != null); i++) Frames.Run(1);
        Frames.Run(300);
        Assert.Equal(1, GameManager.Instance.User.StarInfo.Star);
    }

    static bool IsRed(MatchInfo match)
    {
        return match != null && match.color == ElementColor.Red;
    }

    static Vector3 ScreenPointOf(LevelController level, CellModel cell)
    {
        return Camera.main.WorldToScreenPoint(level.currGridView.transform.TransformPoint(new Vector3(cell.col, cell.row, 0f)));
    }
}
