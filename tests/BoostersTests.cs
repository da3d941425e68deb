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

    /// <summary>Level 20 from the map (the cheat panel's coins and unlock), its tips tapped through: a tap on each bar
    /// item reaches its own OnCliked (none left: its buy box, whose buy shows 1 on the item's count), and the broom
    /// bought, tapped and put on a cell is spent there.</summary>
    [Fact]
    public void EachBottomBarItemsTapBuysItsOwnBoosterAndTheBroomIsSpentOnACell()
    {
        MapPlayer.Cheat("", "+10000 Cash");
        MapPlayer.Cheat("20", "Unlock Level");
        Assert.True(InputFeed.Click("ButtonPlay"));
        Frames.Run(120);
        Assert.True(InputFeed.Click("buttonPlay"));
        World.RunUntil(() => LevelController.Current != null, 600);
        LevelController level = LevelController.Current;
        TestLevel.Settle(level, () => level.PlayStep == LevelPlayStep.Playing && level.IsOperatable());
        UserModel user = GameManager.Instance.User;

        foreach (PropsType type in new[] { PropsType.Spoon, PropsType.Broom, PropsType.Glove })
        {
            Assert.True(InputFeed.Click(type.ToString()));
            Frames.Run(30);
            Assert.True(InputFeed.Click("buyButton"));
            Frames.Run(60);
            Assert.Equal(1, user.GetProp(type, true));
            Assert.Equal("1", BarItem(type).numText.text);
        }

        ElementModel target = level.level.currentGrid.GetCellAt(2, 2).element;
        Assert.True(InputFeed.Click("Broom"));
        Assert.Equal(PropsType.Broom, LevelBottomBar.Current.ActiveProp);
        Vector3 screen = Camera.main.WorldToScreenPoint(level.currGridView.transform.TransformPoint(new Vector3(2, 2, 0)));
        InputFeed.Drag(screen.x, screen.y, screen.x, screen.y);
        Frames.Run(200);
        Assert.True(target.isDead);
        Assert.Equal(0, user.GetProp(PropsType.Broom, true));
        Assert.Equal("0", BarItem(PropsType.Broom).numText.text);
    }
}
