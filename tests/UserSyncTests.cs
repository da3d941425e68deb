using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The player's data kept by the game server (the stand-in): what one run sent after a level change is what
/// the next run's sync gets back, here on a fresh save folder of the same device (the game installed again).</summary>
[Collection("Engine")]
public class UserSyncTests : LaunchedWithServer
{
    [Fact]
    public void TheLevelReachedInOneRunComesBackFromTheServerAndTheNextRunTakesIt()
    {
        // the cheat panel moves the player on to level 3 and has the data synced
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        Assert.True(InputFeed.Type("_inputField", "3"));
        Assert.True(InputFeed.Click("Unlock Level"));
        Assert.True(InputFeed.Click("Sync User Data"));
        Assert.True(InputFeed.Click("closeButton"));
        UserModel first = GameManager.Instance.User;
        World.RunUntil(() => first.SyncNum != 0, 600);
        // the server kept the data sent (userSyncCheck, then save) and counted it
        Assert.Equal(1, first.SyncNum);
        int cash = first.Cash, stars = first.StarInfo.Star;

        LaunchInstalledAgain();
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
        Assert.Equal("3", box.transform.Find("server/level").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(cash.ToString(), box.transform.Find("server/cash").GetComponent<UnityEngine.UI.Text>().text);

        // the server's copy, confirmed, replaces this device's
        Assert.True(InputFeed.Click("server/button"));
        Frames.Run(30);
        Assert.True(InputFeed.Click("confirm"));
        Frames.Run(30);
        Assert.Equal(3, GameManager.Instance.User.LevelStatus.Level);
        Assert.Equal(cash, GameManager.Instance.User.Cash);
        Assert.Equal(stars, GameManager.Instance.User.StarInfo.Star);
    }
}
