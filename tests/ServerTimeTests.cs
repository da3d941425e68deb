using System;
using System.Globalization;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game server's time (the stand-in's clock) as the cheat panel shows and moves it, and the game's server
/// time (TimeManager.ServerTime) following what the server answers.</summary>
[Collection("Engine")]
public class ServerTimeTests : LaunchedWithServer
{
    // The panel's times are wall times at UTC-8.
    private static long Seconds(string shown)
    {
        DateTime wall = DateTime.ParseExact(shown, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        return (long)(wall.AddHours(8) - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    [Fact]
    public void TheCheatPanelShowsTheServersTimeAndMovesTheUsersTimeThere()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        CheatPanel panel = UnityEngine.Object.FindObjectOfType<CheatPanel>();
        Assert.StartsWith("Time:", panel.timeText.text);
        Assert.InRange(Seconds(panel.timeText.text.Substring(5)), now - 60, now + 60);

        // a year on for this user: the server keeps the move and gives the user's time back; the game goes by it from
        // the next gateway answer's serverTime (the resume's sync)
        Assert.True(InputFeed.Type("userTimeText", "2027/12/13 00:00:00"));
        Assert.True(InputFeed.Click("userTimeSetButton"));
        Frames.Run(5);
        long moved = Seconds("2027/12/13 00:00:00");
        Assert.InRange(Seconds(panel.userTimeText.placeholder.GetComponent<Text>().text), moved - 60, moved + 60);
        Resume();
        Assert.InRange(TimeManager.Instance.ServerTime, moved - 60, moved + 60);

        Assert.True(InputFeed.Click("userTimeResetButton"));
        Frames.Run(5);
        Resume();
        Assert.InRange(TimeManager.Instance.ServerTime, now - 60, now + 60);
    }

    private static void Resume()
    {
        long before = TimeManager.Instance.ServerTime;
        Player.Pause(true);
        Frames.Run(2);
        Player.Pause(false);
        World.RunUntil(() => System.Math.Abs(TimeManager.Instance.ServerTime - before) > 3600);
    }
}
