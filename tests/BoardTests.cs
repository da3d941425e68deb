using System.Collections.Generic;
using EngineHost;
using Xunit;

/// <summary>The board: a level built from a LevelConfig and played through LevelController.</summary>
[Collection("Engine")]
public class BoardTests : LaunchedGame
{
    // Rows from the bottom (row 0) up; 1 red, 2 blue, 3 green, 4 yellow, 5 purple. No three in a
    // line; swapping (0,2) and (0,3) makes three reds on row 0.
    static readonly int[][] Colors = {
        new[] { 1, 1, 2, 1, 3 },
        new[] { 5, 3, 4, 5, 2 },
        new[] { 2, 4, 5, 3, 1 },
        new[] { 3, 2, 1, 4, 5 },
        new[] { 4, 5, 3, 2, 1 },
    };

    [Fact]
    public void SwapIntoRowOfThreeEliminatesDropsRefillsSpendsAMoveAndCountsTheTarget()
    {
        LevelController level = TestLevel.Play(TestLevel.Json(Colors, "[0,0,1,1,1,1]"));
        // the settle round that the start runs ends before the player's swap
        for (int i = 0; i < 300 && !(Engine.Instance.isStable && Engine.Instance.isRoundEnded); i++) Frames.Run(1);
        GridModel grid = level.level.currentGrid;

        List<ElementModel> reds = new List<ElementModel> { grid.GetCellAt(0, 0).element, grid.GetCellAt(0, 1).element, grid.GetCellAt(0, 3).element };
        ElementModel aboveMatch = grid.GetCellAt(1, 0).element;
        ElementModel topLeft = grid.GetCellAt(4, 0).element;
        int moves = level.level.moves;

        level.swapActiveCell = grid.GetCellAt(0, 2);
        level.swapPassiveCell = grid.GetCellAt(0, 3);
        level.DoSwap();
        Frames.Run(150);

        Assert.All(reds, e => Assert.True(e.isDead));
        Assert.Equal(0, aboveMatch.row);
        Assert.Same(aboveMatch, grid.GetCellAt(0, 0).element);
        Assert.Equal(3, topLeft.row);
        for (int r = 0; r < 5; r++)
            for (int c = 0; c < 5; c++)
                Assert.NotNull(grid.GetCellAt(r, c).element);
        Assert.Equal(moves - 1, level.level.moves);
        Assert.True(level.level.targets[0].numElim >= 3);
        Assert.True(Engine.Instance.isStable);
    }

    [Fact]
    public void TwoColourBombsSwappedLeaveEveryCellAPieceWithItsView()
    {
        // the level's two colour bombs (0 here) on (2,1) and (2,2)
        int[][] colors = { Colors[0], Colors[1], new[] { 2, 0, 0, 3, 1 }, Colors[3], Colors[4] };
        LevelController level = TestLevel.Play(TestLevel.Json(colors, "[0,0,1,1,1,1]").Replace("{\"type\":1,\"color\":0}", "{\"type\":2,\"subType\":4}"));
        for (int i = 0; i < 300 && !(Engine.Instance.isStable && Engine.Instance.isRoundEnded); i++) Frames.Run(1);
        GridModel grid = level.level.currentGrid;

        level.swapActiveCell = grid.GetCellAt(2, 1);
        level.swapPassiveCell = grid.GetCellAt(2, 2);
        level.DoSwap();
        Frames.Run(600);

        Assert.True(Engine.Instance.isStable && Engine.Instance.isRoundEnded);
        for (int r = 0; r < 5; r++)
            for (int c = 0; c < 5; c++)
                Assert.NotNull(level.currGridView.GetElement(grid.GetCellAt(r, c).element));
    }
}
