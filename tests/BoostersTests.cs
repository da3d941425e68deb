using System;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The boosters of the level's bottom bar, used on the board as the player does.</summary>
[Collection("Engine")]
public class BoostersTests : LaunchedGame
{
    // A 5x5 board of five colours with no three in a line.
    static readonly int[][] Colours = {
        new[] { 1, 2, 3, 4, 5 },
        new[] { 3, 4, 5, 1, 2 },
        new[] { 5, 1, 2, 3, 4 },
        new[] { 2, 3, 4, 5, 1 },
        new[] { 4, 5, 1, 2, 3 },
    };

    /// <summary>The test board played up to where it takes the player's input.</summary>
    internal static LevelController PlayTestLevel()
    {
        return TestLevel.Play(TestLevel.Json(Colours, "[0,1,1,1,1,1]"));
    }

    internal static LevelBottomBarItem BarItem(PropsType type)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<LevelBottomBarItem>(), i => i.type == type);
    }

    [Fact]
    public void SpoonFromTheBottomBarTappedOnACellClearsItsPieceAndIsSpent()
    {
        UserModel user = GameManager.Instance.User;
        user.LevelStatus.Reset(6);   // level 6 reached: the spoon (data/config PropConf) is unlocked
        user.AddProp(PropsType.Spoon, 2, TrackGotSource.Cheat);
        LevelController level = PlayTestLevel();
        GridModel grid = level.level.currentGrid;
        ElementModel target = grid.GetCellAt(2, 2).element;

        // The bar's spoon button, then a tap on the board's cell (2,2).
        BarItem(PropsType.Spoon).OnCliked();
        Assert.Equal(PropsType.Spoon, LevelBottomBar.Current.ActiveProp);
        Vector3 screen = Camera.main.WorldToScreenPoint(level.currGridView.transform.TransformPoint(new Vector3(2, 2, 0)));
        InputFeed.Drag(screen.x, screen.y, screen.x, screen.y);
        Frames.Run(150);

        Assert.True(target.isDead);
        Assert.NotNull(grid.GetCellAt(2, 2).element);
        Assert.Equal(1, user.GetProp(PropsType.Spoon, true));
        Assert.Equal(PropsType.None, LevelBottomBar.Current.ActiveProp);
    }
}
