using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The way into a level from the map: play button, start box, loading screen, level.</summary>
[Collection("Engine")]
public class FixlevelTests : LaunchedGame
{
    [Fact]
    public void ThePlayButtonAndTheStartBoxLeadThroughTheLoadingScreenIntoLevelOne()
    {
        Assert.Equal("MapScene", Scenes.ActiveName);

        // the engine's random numbers from their start seed (a fresh program's), whatever other tests drew before
        Random.InitState(0);
        Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Object.FindObjectOfType<LevelStart>().OnPlay();
        Assert.True(LoadingTips.Instance.isLoading);
        for (int i = 0; i < 600 && LevelController.Current == null; i++) Frames.Run(1);

        Assert.Equal("LevelScene", Scenes.ActiveName);
        Assert.Equal(1, LevelController.Current.level.id);
        Assert.False(LoadingTips.Instance.isLoading);

        // the targets' preview slides down and up, then the level plays; a drag between the cells of a
        // swap that matches (through the board's camera to the screen), no red of the target, spends a move
        LevelController level = LevelController.Current;
        for (int i = 0; i < 900 && level.PlayStep != LevelPlayStep.Playing; i++) Frames.Run(1);
        Assert.Equal(LevelPlayStep.Playing, level.PlayStep);
        for (int i = 0; i < 300 && !level.IsOperatable(); i++) Frames.Run(1);
        SwapablePair pair = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange).Find(p => !LevelEndTests.IsRed(p.activeMatchInfo) && !LevelEndTests.IsRed(p.passiveMatchInfo));
        Vector3 from = ScreenPointOf(level, pair.activeCell), to = ScreenPointOf(level, pair.passiveCell);
        int moves = level.level.moves;
        InputFeed.Drag(from.x, from.y, to.x, to.y);
        Frames.Run(150);
        Assert.Equal(moves - 1, level.level.moves);
    }

    static Vector3 ScreenPointOf(LevelController level, CellModel cell)
    {
        return Camera.main.WorldToScreenPoint(level.currGridView.transform.TransformPoint(new Vector3(cell.col, cell.row, 0f)));
    }
}
