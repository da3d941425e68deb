using System.Collections.Generic;
using System.Text;
using EngineHost;
using QuabeRex.Utils;
using Xunit;

/// <summary>The board: a level built from a LevelConfig and played through LevelController.</summary>
[Collection("Engine")]
public class BoardTests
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

    public BoardTests()
    {
        string saveDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "board-test-" + System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(saveDir);
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        World.Launch();
    }

    static string LevelJson()
    {
        StringBuilder cells = new StringBuilder();
        for (int r = 0; r < 5; r++)
        {
            for (int c = 0; c < 5; c++)
            {
                if (cells.Length > 0) cells.Append(',');
                cells.Append("{\"element\":{\"type\":1,\"color\":" + Colors[r][c] + "}");
                if (r == 4) cells.Append(",\"generatorId\":1");
                if (r == 2 && c == 2) cells.Append(",\"cameraTarget\":1");
                cells.Append('}');
            }
        }
        return "{\"id\":1,\"moves\":20,\"starScores\":[100,200,300],"
            + "\"targets\":[{\"element\":{\"type\":1,\"color\":1},\"weight\":10}],"
            + "\"seeds\":[{\"id\":0,\"grids\":[{\"id\":0,\"startRow\":0,\"startCol\":0,\"rowSpan\":5,\"colSpan\":5,"
            + "\"cameraRowCount\":5,\"cameraColCount\":5,\"cells\":[" + cells + "]}],"
            + "\"generators\":[{\"id\":1,\"elements\":[{\"type\":1,\"weight\":1,\"useCustom\":true,\"colorWeight\":[0,0,1,1,1,1]}]}]}]}";
    }

    [Fact]
    public void SwapIntoRowOfThreeEliminatesDropsRefillsSpendsAMoveAndCountsTheTarget()
    {
        LevelEditor.LevelEditorController.testLevelConf = new LevelConfig(MTJSON.Deserialize(LevelJson()).dict);
        LevelEditor.LevelEditorController.testLevelSeed = 0;
        try
        {
            GameManager.Instance.GotoLevelScene(1);
            for (int i = 0; i < 600 && LevelController.Current == null; i++) Frames.Run(1);
            Frames.Run(10);
            LevelController level = LevelController.Current;
            for (int i = 0; i < 600 && level.PlayStep != LevelPlayStep.Playing; i++) Frames.Run(1);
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
        finally
        {
            LevelEditor.LevelEditorController.testLevelConf = null;
        }
    }
}
