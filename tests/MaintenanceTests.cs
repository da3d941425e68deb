using System.IO;
using EngineHost;
using UnityEngine.UI;
using Xunit;

/// <summary>The server's stop notice: kept when the server reports it, shown at the next launch, cleared once the
/// server has none.</summary>
public class MaintenanceTests
{
    [Fact]
    public void StopNoticeOfTheServerIsShownAtTheNextLaunchAndClearedWhenTheServerHasNone()
    {
        using (new SaveFolder())
        using (ServerStandIn server = new ServerStandIn(ServerStandIn.NoActivities))
        {
            File.WriteAllText(Path.Combine(server.DataDir, "emergencyStop.json"), "{\"emergencyStopInfo\": [{\"text\": \"Back at noon.\", \"stopVersions\": \"1.46.3\"}]}");
            World.Launch();
            Assert.Equal("MapScene", Scenes.ActiveName);
            Assert.NotNull(MaintenanceBox.Current);
            Assert.True(MaintenanceBox.Current.otherStateView.activeSelf);
            // the stop names this build: kept as the server listed it
            Assert.Equal("1.46.3", MTPlayerPrefs.GetString("MaintenanceWatcher.StopVersions", null));
            Player.Quit();

            World.Launch();
            Assert.True(MaintenanceBox.Current.IsInInitState());
            Assert.Equal("Back at noon.", MaintenanceBox.Current.initStateView.transform.Find("Description").GetComponent<Text>().text);
            Player.Quit();

            File.WriteAllText(Path.Combine(server.DataDir, "emergencyStop.json"), "{\"emergencyStopInfo\": []}");
            World.Launch();
            Assert.Null(MaintenanceBox.Current);
            Player.Quit();
            World.Launch();
            Assert.Null(MaintenanceBox.Current);
        }
    }

    // The stop ended while the game runs: at the resume the box goes, and with it the mask that kept the map from taps.
    [Fact]
    public void StopNoticeThatEndsWhileTheGameRunsLeavesNoMaskOverTheMap()
    {
        using (new SaveFolder())
        using (ServerStandIn server = new ServerStandIn(ServerStandIn.NoActivities))
        {
            File.WriteAllText(Path.Combine(server.DataDir, "emergencyStop.json"), "{\"emergencyStopInfo\": [{\"text\": \"Back at noon.\", \"stopVersions\": \"1.46.3\"}]}");
            World.Launch();
            Assert.NotNull(MaintenanceBox.Current);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<UnityEngine.BoxCollider2D>());

            File.WriteAllText(Path.Combine(server.DataDir, "emergencyStop.json"), "{\"emergencyStopInfo\": []}");
            Player.Pause(true);
            Player.Pause(false);
            World.RunUntil(() => MaintenanceBox.Current == null, 300);
            Frames.Run(2);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UnityEngine.BoxCollider2D>());
        }
    }
}
