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

    /// <summary>On the test board at level 20 (the three boosters unlocked, data/config PropConf; the coins from the cheat
    /// panel): a tap on each bar item by name reaches its own OnCliked (none left: its buy box, whose buy shows 1 on the
    /// item's count); the spoon tapped, then the cell (2,2): its piece goes, the spoon is spent, its count "0".</summary>
    [Fact]
    public void EachBottomBarItemsTapBuysItsOwnBoosterAndTheSpoonTappedOnACellClearsItsPieceAndIsSpent()
    {
        MapPlayer.Cheat("", "+10000 Cash");
        UserModel user = GameManager.Instance.User;
        user.LevelStatus.Reset(20);
        LevelController level = PlayTestLevel();
        GridModel grid = level.level.currentGrid;

        foreach (PropsType type in new[] { PropsType.Spoon, PropsType.Broom, PropsType.Glove })
        {
            Assert.True(InputFeed.Click(type.ToString()));
            Frames.Run(30);
            Assert.True(InputFeed.Click("buyButton"));
            Frames.Run(60);
            Assert.Equal(1, user.GetProp(type, true));
            Assert.Equal("1", BarItem(type).numText.text);
        }

        ElementModel target = grid.GetCellAt(2, 2).element;
        Assert.True(InputFeed.Click("Spoon"));
        Assert.Equal(PropsType.Spoon, LevelBottomBar.Current.ActiveProp);
        Vector3 screen = MapLevel.ScreenPointOf(level, grid.GetCellAt(2, 2));
        InputFeed.Drag(screen.x, screen.y, screen.x, screen.y);
        Frames.Run(150);

        Assert.True(target.isDead);
        Assert.NotNull(grid.GetCellAt(2, 2).element);
        Assert.Equal(0, user.GetProp(PropsType.Spoon, true));
        Assert.Equal("0", BarItem(PropsType.Spoon).numText.text);
        Assert.Equal(PropsType.None, LevelBottomBar.Current.ActiveProp);
    }
}
