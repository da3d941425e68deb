using System;
using System.IO;
using EngineHost;
using Xunit;

public class StartTests
{
    [Fact]
    public void LaunchOnEmptySaveFolderEntersMapAsNewUserAndNextStartIsSameUser()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            World.Launch();
            Assert.Equal("MapScene", Scenes.ActiveName);
            Assert.True(GameManager.Instance.isMapScene());
            Assert.True(GameManager.Instance.NewInstallUser);
            Assert.Equal(1, GameManager.Instance.User.LevelStatus.Level);
            string devId = GameManager.Instance.User.devId;
            int cash = GameManager.Instance.User.Cash;
            Player.Quit();
            Assert.True(File.Exists(Path.Combine(saveDir, "user.db")));

            World.Launch();
            Assert.Equal("MapScene", Scenes.ActiveName);
            Assert.False(GameManager.Instance.NewInstallUser);
            Assert.Equal(devId, GameManager.Instance.User.devId);
            Assert.Equal(cash, GameManager.Instance.User.Cash);
            Assert.Equal(1, GameManager.Instance.User.LevelStatus.Level);
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }
}
