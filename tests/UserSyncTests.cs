using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The player's data kept by the game server (the stand-in): what one run sent after a won level is what the
/// next run's sync gets back, here on a fresh save folder of the same device (the game installed again).</summary>
[Collection("Engine")]
public class UserSyncTests : LaunchedGame
{
    // no activity on the schedule: a sale's popup on the map would come before the sync's question
    private readonly ServerStandIn _server = new ServerStandIn("{\"activities\": []}");
    private readonly string _secondSave = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
        if (Directory.Exists(_secondSave)) Directory.Delete(_secondSave, true);
    }

    [Fact]
    public void TheLevelWonInOneRunComesBackFromTheServerAndTheNextRunTakesIt()
    {
        LevelEndTests.Swap(LevelEndTests.PlayLevelOne(), true);
        UserModel first = GameManager.Instance.User;
        for (int i = 0; i < 600 && first.SyncNum == 0; i++) Frames.Run(1);
        // the server kept the data sent (userSyncCheck, then save) and counted it
        Assert.Equal(1, first.SyncNum);
        int cash = first.Cash, stars = first.StarInfo.Star;

        Directory.CreateDirectory(_secondSave);
        System.Environment.SetEnvironmentVariable("GAME_SAVE_DIR", _secondSave);
        World.Launch();
        Assert.Equal(1, GameManager.Instance.User.LevelStatus.Level);
        // back from the background, the game syncs: the server's copy is further on, so the player is asked which to keep
        Player.Pause(true);
        Frames.Run(2);
        Player.Pause(false);
        UserSyncChooseBox box = null;
        for (int i = 0; i < 300 && box == null; i++)
        {
            Frames.Run(1);
            box = Object.FindObjectOfType<UserSyncChooseBox>();
        }
        Assert.NotNull(box);
        Frames.Run(30);
        Assert.Equal("1", box.transform.Find("local/level").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("2", box.transform.Find("server/level").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(cash.ToString(), box.transform.Find("server/cash").GetComponent<UnityEngine.UI.Text>().text);

        // the server's copy, confirmed, replaces this device's
        box.OnChooseServer();
        Frames.Run(30);
        Object.FindObjectOfType<UserSyncConfirmBox>().OnConfirm();
        Frames.Run(30);
        Assert.Equal(2, GameManager.Instance.User.LevelStatus.Level);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.Equal(stars, GameManager.Instance.User.StarInfo.Star);
    }
}
