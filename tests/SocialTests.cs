using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The map's social tab (MapUIInfo's toggle of MapUISocial): shown once T_EntranceMeettheNeighbors
/// (GameConfig.VISITING_UNLOCK_TASK, finished here from the cheat panel) is done; its rows are the friends the server
/// lists, here a neighbour whom the player visited and asked to be a friend (the visit panel's add button), and a row's
/// visit button visits that neighbour.</summary>
[Collection("Engine")]
public class SocialTests : LaunchedGame
{
    private const string Neighbour = "a1b2c3d4e5f60718293a4b5c6d7e8f90";
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.NoActivities);

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    // Another device's game sends its user to the server as this one does when it goes to the background: its
    // "save" request, with the data this game sent.
    private void ANeighbourSavesItsGame()
    {
        Player.Pause(true);
        Frames.Run(5);
        Player.Pause(false);
        Frames.Run(120);
        string mine = Path.Combine(_server.StateDir, "users", SystemInfo.deviceUniqueIdentifier + ".json");
        JsonObject data = (JsonObject)JsonNode.Parse(File.ReadAllText(mine))["data"].DeepClone();
        data["devId"] = Neighbour;
        data["cmd"] = "save";
        using (HttpClient http = new HttpClient())
        {
            http.PostAsync(System.Environment.GetEnvironmentVariable("GAME_HTTP_BASE") + "/gateway/v1", new StringContent(data.ToJsonString())).Wait();
        }
    }

    private static void OpenTheInfoPanel()
    {
        Assert.True(InputFeed.Click("ButtonHome"));
        Frames.Run(120);
        Assert.NotNull(Objects.Find("MapUIInfo/toggles/task"));
    }

    [Fact]
    public void AfterTheTaskTheSocialTabListsAVisitedFriendWhoseRowVisitsThem()
    {
        ANeighbourSavesItsGame();
        MapPlayer.Cheat(Neighbour, "Visit UID", 300);
        World.RunUntil(() => Objects.Find("MapUIVisit/addFriendButton") != null);
        Frames.Run(60);
        Assert.True(InputFeed.Click("addFriendButton"));
        Assert.Equal("Friend request sent!", PromptInfo.Current.proText.text);
        Assert.True(InputFeed.Click("backButton"));
        Frames.Run(300);
        Assert.Contains("\"stranger\":\"" + Neighbour + "\"", _server.Log.ToString());

        // before the task: no social tab
        OpenTheInfoPanel();
        Assert.Null(Objects.Find("MapUIInfo/toggles/social"));
        Assert.True(InputFeed.Click("backButton"));
        Frames.Run(120);

        MapPlayer.Cheat(GameConfig.VISITING_UNLOCK_TASK, "Finish Task", 300);
        // the next start asks the server for the friends
        Player.Pause(true);
        Frames.Run(2);
        World.Launch();
        UserSyncChooseBox sync = Object.FindObjectOfType<UserSyncChooseBox>();
        if (sync != null)
        {
            sync.OnChooseLocal();
            Frames.Run(60);
        }
        World.RunUntil(() => GameManager.Instance.User.GetFriendCount() > 0);
        Frames.Run(60);
        OpenTheInfoPanel();
        Assert.True(InputFeed.Click("social"));
        Frames.Run(120);
        Assert.Equal(HopEnvStatus.Social, HopEnvController.Current.Status);
        MapUISocialItem row = Object.FindObjectOfType<MapUISocialItem>();
        Assert.Equal(Neighbour, row.model.Id);

        Assert.True(InputFeed.Click("visitButton"));
        World.RunUntil(() => Objects.Find("MapUIVisit") != null);
        Frames.Run(60);
        Assert.Equal(HopEnvStatus.Visit, HopEnvController.Current.Status);
        Assert.Equal(Neighbour, HopEnvController.Current.VisitId);
        Assert.Equal(VisitFriendType.DefaultFriend, HopEnvController.Current.VisitFriendType);
        Assert.Null(Objects.Find("MapUIVisit/addFriendButton"));
    }
}
