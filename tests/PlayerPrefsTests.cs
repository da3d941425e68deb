using System.IO;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The game's own preferences (MTPlayerPrefs, PlayerPrefs.db) and the engine's PlayerPrefs, kept apart in the save folder.</summary>
[Collection("Engine")]
public class PlayerPrefsTests : LaunchedGame
{
    [Fact]
    public void AStopMaintenanceWatcherSavedOutlivesTheEnginesPrefsAtQuitAndShowsAtTheNextStart()
    {
        // the game server's stand-in, whose emergency stop file announces a stop
        using (new ServerStandIn(ServerStandIn.NoActivities, "emergencyStop.json", "{\"emergencyStopInfo\":[{\"text\":\"Back soon\"}]}"))
        {
            // back from the background, the watcher asks the server again and keeps the stop it announces
            Player.Pause(true);
            Player.Pause(false);
            Frames.Run(5);
            Assert.NotNull(MaintenanceBox.Current);

            Player.Quit();   // the engine's PlayerPrefs are saved too
            MTJSONObject saved = MTJSON.Deserialize(File.ReadAllText(MTPlayerPrefs.path));
            Assert.Equal(1, saved.GetInt("MaintenanceWatcher.State", 0));
            Assert.Equal(Application.version, saved.GetString("MaintenanceWatcher.StopVersions", null));
            World.Launch();
            Assert.NotNull(MaintenanceBox.Current);
            Assert.Equal(1, PlayerPrefs.GetInt("GDPR.termVersion"));
        }
    }
}
