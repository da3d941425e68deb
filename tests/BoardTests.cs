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
        World.RunUntil(() => Engine.Instance.isStable && Engine.Instance.isRoundEnded, 300);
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
    public void APieceAboveAMatchFallsIntoTheCellBelowOverSeveralFrames()
    {
        LevelController level = TestLevel.Play(TestLevel.Json(Colors, "[0,0,1,1,1,1]"));
        World.RunUntil(() => Engine.Instance.isStable && Engine.Instance.isRoundEnded, 300);
        GridModel grid = level.level.currentGrid;
        ElementModel aboveMatch = grid.GetCellAt(1, 0).element;

        level.swapActiveCell = grid.GetCellAt(0, 2);
        level.swapPassiveCell = grid.GetCellAt(0, 3);
        level.DoSwap();
        World.RunUntil(() => aboveMatch.isMoving, 150);
        Frames.Run(1);

        // a frame into its fall it is on its way down, not at once in the cell below
        float y = level.currGridView.GetElement(aboveMatch).transform.localPosition.y;
        Assert.True(y > 0f && y < 1f, "y " + y);
        Frames.Run(150);
        Assert.Same(aboveMatch, grid.GetCellAt(0, 0).element);
        Assert.Equal(0f, level.currGridView.GetElement(aboveMatch).transform.localPosition.y);
    }

    [Fact]
    public void ALevelWhoseCameraSequenceStartsOnAStopPointOpensOnThatPoint()
    {
        // "-1": camera point 1 marked as a stop point by its sign, as the editor's sequences may be
        string json = TestLevel.Json(Colors, "[0,0,1,1,1,1]").Replace("\"cameraRowCount\"", "\"cameraMoveSequenceLevelBegin\":\"-1\",\"cameraRowCount\"");
        LevelController level = TestLevel.Play(json);

        Assert.True(level.IsOperatable(true));
        Assert.Equal(1, level.level.currentGrid.cameraInfo.curCameraTarget);
    }

    [Fact]
    public void ABombMadeAboveTheCellsItsMatchClearsFallsAndItsCellTakesPiecesAgain()
    {
        // swapping (2,2) and (2,3) makes four yellows in column 2: the striped bomb made on (2,2) falls to (0,2)
        int[][] colors = { new[] { 1, 1, 4, 1, 3 }, new[] { 5, 3, 4, 5, 2 }, new[] { 2, 1, 5, 4, 1 }, new[] { 3, 2, 4, 1, 5 }, Colors[4] };
        LevelController level = TestLevel.Play(TestLevel.Json(colors, "[0,0,1,1,1,1]"));
        World.RunUntil(() => Engine.Instance.isStable && Engine.Instance.isRoundEnded, 300);
        GridModel grid = level.level.currentGrid;

        SwapAndSettle(level, grid.GetCellAt(2, 2), grid.GetCellAt(2, 3));
    }

    // A colour bomb, a horizontal striped bomb, a square bomb, a cross bomb (the level takes the bombs' colours off)
    const string Colour = "{\"type\":2,\"subType\":4}", Striped = "{\"type\":2,\"subType\":1}",
        Square = "{\"type\":2,\"subType\":3}", Cross = "{\"type\":2,\"subType\":6}";

    /// <summary>The level with the two bombs (or a bomb and a piece) on (2,1) and (2,2), and a third piece on (2,4)
    /// when given, swapped: the second is the first piece, on (2,1).
    /// Returns the pieces before the swap, [row][col]; after it every cell holds a piece with its view.</summary>
    static ElementModel[][] SwapTwoBombs(string first, string second, out GridModel grid, string third = null)
    {
        int[][] colors = { Colors[0], Colors[1], new[] { 2, 0, 9, 3, third == null ? 1 : 8 }, Colors[3], Colors[4] };
        LevelController level = TestLevel.Play(TestLevel.Json(colors, "[0,0,1,1,1,1]")
            .Replace("{\"type\":1,\"color\":0}", first).Replace("{\"type\":1,\"color\":9}", second)
            .Replace("{\"type\":1,\"color\":8}", third ?? ""));
        World.RunUntil(() => Engine.Instance.isStable && Engine.Instance.isRoundEnded, 300);
        grid = level.level.currentGrid;
        ElementModel[][] before = new ElementModel[5][];
        for (int r = 0; r < 5; r++)
        {
            before[r] = new ElementModel[5];
            for (int c = 0; c < 5; c++) before[r][c] = grid.GetCellAt(r, c).element;
        }

        SwapAndSettle(level, grid.GetCellAt(2, 1), grid.GetCellAt(2, 2));
        return before;
    }

    /// <summary>The two cells swapped: the board settles with every cell a piece with its view.</summary>
    static void SwapAndSettle(LevelController level, CellModel active, CellModel passive)
    {
        level.swapActiveCell = active;
        level.swapPassiveCell = passive;
        level.DoSwap();
        Frames.Run(600);

        Assert.True(Engine.Instance.isStable && Engine.Instance.isRoundEnded);
        GridModel grid = level.level.currentGrid;
        for (int r = 0; r < 5; r++)
            for (int c = 0; c < 5; c++)
                Assert.NotNull(level.currGridView.GetElement(grid.GetCellAt(r, c).element));
    }

    /// <summary>The piece was taken: dead, or on no cell of the board.</summary>
    static bool Gone(ElementModel e, GridModel grid)
    {
        for (int r = 0; r < 5; r++)
            for (int c = 0; c < 5; c++)
                if (grid.GetCellAt(r, c).element == e) return e.isDead;
        return true;
    }

    [Fact]
    public void TwoColourBombsSwappedLeaveEveryCellAPieceWithItsView()
    {
        GridModel grid;
        ElementModel[][] before = SwapTwoBombs(Colour, Colour, out grid);

        // the two colour bombs clear the whole board
        Assert.All(before, row => Assert.All(row, e => Assert.True(Gone(e, grid))));
    }

    [Fact]
    public void AStripedBombSwappedOntoAColourBombTakesEveryPieceOfTheMajorColour()
    {
        GridModel grid;
        ElementModel[][] before = SwapTwoBombs(Colour, Striped, out grid);

        // the blues (five, met before the five greens; red is the level's target), not only the stripe's row
        Assert.All(new[] { before[0][2], before[1][4], before[3][1], before[4][3] }, e => Assert.True(Gone(e, grid)));
    }

    // a yellow piece: swapped with a bomb, it makes no match
    const string Yellow = "{\"type\":1,\"color\":4}";

    [Fact]
    public void ASquareBombSwappedWithAPieceClearsTheSquareAroundIt()
    {
        GridModel grid;
        ElementModel[][] before = SwapTwoBombs(Square, Yellow, out grid);

        // the square bomb, now on (2,2), takes the 3x3 around it
        for (int r = 1; r <= 3; r++)
            for (int c = 1; c <= 3; c++)
                Assert.True(Gone(before[r][c], grid), r + "" + c);
    }

    [Fact]
    public void ABombInAnotherBombsBlastGoesOffInTurn()
    {
        GridModel grid;
        // the horizontal striped bomb, now on (2,2), takes row 2, where a vertical striped bomb on (2,4) takes column 4
        ElementModel[][] before = SwapTwoBombs(Striped, Yellow, out grid, "{\"type\":2,\"subType\":2}");

        Assert.All(new[] { before[0][4], before[1][4], before[3][4], before[4][4] }, e => Assert.True(Gone(e, grid)));
    }

    [Fact]
    public void ACrossBombOfTheLevelsNumberSwappedWithAPieceTakesThreeRowsAndThreeColumns()
    {
        GridModel grid;
        // the level's cross bomb (subType 6, as ElementModel and MatchCmd make it), now on (2,2)
        ElementModel[][] before = SwapTwoBombs(Cross, Yellow, out grid);

        Assert.All(new[] { before[0][1], before[4][3], before[1][0], before[3][4], before[2][2] }, e => Assert.True(Gone(e, grid)));
    }

    [Theory]
    [InlineData(Striped, Striped, "20 21 22 23 24 01 11 31 41")] // a row and a column
    [InlineData(Square, Striped, "10 11 12 13 14 20 21 22 23 24 30 31 32 33 34")] // three rows
    [InlineData(Square, Square, "21 22 00 03 40 43")] // the second square goes into the first, which clears the 5x5 around it
    [InlineData(Cross, Cross, "20 21 22 23 24 01 11 31 41 10 30 12 32 03 43")] // a row, a column, the diagonals
    public void TwoBombsSwappedTogetherTakeTheirPairsCells(string first, string second, string cells)
    {
        GridModel grid;
        ElementModel[][] before = SwapTwoBombs(first, second, out grid);

        Assert.All(cells.Split(' '), rc => Assert.True(Gone(before[rc[0] - '0'][rc[1] - '0'], grid), rc));
    }

    [Fact]
    public void AColourBombInAStripesBlastGoesOffAndLeavesNoViewlessBombOnItsCell()
    {
        GridModel grid;
        // the horizontal striped bomb, now on (2,2), takes row 2, where a colour bomb on (2,4) goes off in turn (its
        // command holds its cell till it ends, and the bomb leaves it)
        ElementModel[][] before = SwapTwoBombs(Striped, Yellow, out grid, Colour);

        Assert.True(Gone(before[2][4], grid));
    }
}
