using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The update notice: a server whose user data is of a newer version than the game's.</summary>
public class UpdateNoticeTests
{
    [Fact]
    public void NewerDataVersionOnTheServerShowsTheUpdateNoticeWhoseCloseOpensTheStore()
    {
        using (new SaveFolder())
        using (ServerStandIn server = new ServerStandIn(ServerStandIn.NoActivities))
        {
            File.WriteAllText(Path.Combine(server.DataDir, "versions.json"), "{\"configVersion\": 0, \"dataVersion\": 99}");
            World.Launch();
            Player.Pause(true);
            Player.Pause(false);
            World.RunUntil(() => Object.FindObjectOfType<Alert>() != null);
            Alert alert = Object.FindObjectOfType<Alert>();
            Assert.Equal("A newer version of the game is out. Please update to keep your progress in step.", alert.txtMessage.text);
            alert.onBtClose();
            Assert.Contains("market://details?id=" + Application.identifier, Player.OpenedUrls);
        }
    }
}
