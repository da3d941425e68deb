using System.IO;
using EngineHost;
using Xunit;

/// <summary>The launch's alerts: the unreadable-save alert of InitUser.</summary>
public class AlertsTests
{
    [Fact]
    public void UnreadableSaveShowsTheAlertOverTheLauncherAndGoesOnAsANewUserAfterOK()
    {
        using (SaveFolder save = new SaveFolder())
        {
            File.WriteAllText(Path.Combine(save.Dir, "user.db"), "not a saved game");
            World.Launch();
            // the launcher waits for the player's answer
            Assert.Equal("LauncherScene", Scenes.ActiveName);
            Alert alert = UnityEngine.Object.FindObjectOfType<Alert>();
            Assert.Equal("Your saved game could not be read. A new game has been started.", alert.txtMessage.text);

            alert.onBtEnsure();
            Frames.Run(600);
            Assert.Equal("MapScene", Scenes.ActiveName);
            Assert.Equal(1, GameManager.Instance.User.LevelStatus.Level);
            // the box shown during the launch took none of the map's own panels with it
            Assert.True(UIManager.Instance.GetCacheGameObject<MapUIInfo>() != null);
            Player.Quit();
            // the new user's save took the unreadable one's place
            World.Launch();
            Assert.Null(UnityEngine.Object.FindObjectOfType<Alert>());
            Assert.Equal("MapScene", Scenes.ActiveName);
        }
    }
}
