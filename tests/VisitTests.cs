using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>A visit to a user that the server has seen (HopEnvController.StartVisit, from the cheat panel's "Visit UID"):
/// the server's visit request answers that user's kept data with its id, and the map shows it in the Visit status with
/// the visit panel (MapUIVisit), whose back button brings the player home. The only user the stand-in has seen here is this device's own.</summary>
[Collection("Engine")]
public class VisitTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn();

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AVisitToAUserTheServerKeptShowsThatUsersMapInTheVisitPanel()
    {
        // to the background and back: the game sends the user's data, which the server keeps
        Player.Pause(true);
        Frames.Run(5);
        Player.Pause(false);
        Frames.Run(120);

        MapPlayer.Cheat(SystemInfo.deviceUniqueIdentifier, "Visit UID", 300);

        Assert.Contains("\"vid\":\"" + SystemInfo.deviceUniqueIdentifier + "\"", _server.Log.ToString());
        Assert.Equal(HopEnvStatus.Visit, HopEnvController.Current.Status);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, HopEnvController.Current.VisitId);
        Assert.Equal(VisitFriendType.ServerRandom, HopEnvController.Current.VisitFriendType);
        Assert.NotNull(Objects.Find("MapUIVisit/addFriendButton"));

        // the visit panel's back button brings the player home
        Assert.True(InputFeed.Click("backButton"));
        Frames.Run(300);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
        Assert.Null(Objects.Find("MapUIVisit"));
    }
}
