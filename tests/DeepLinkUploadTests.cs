using System;
using System.IO;
using EngineHost;
using Xunit;

/// <summary>An upload link that the game was opened with (SCHEME://uploaduserdata?feedbackId=…, SCHEME being DeepLink's app-link scheme): asked at the start of
/// the launch, the player agrees, and the game's files go up to the address the game server (the stand-in) gave.</summary>
[Collection("Engine")]
public class DeepLinkUploadTests : IDisposable
{
    private readonly string _saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.NoActivities);

    public DeepLinkUploadTests()
    {
        Directory.CreateDirectory(_saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", _saveDir);
        Environment.SetEnvironmentVariable("GAME_DEEPLINK", GameNames.Link("uploaduserdata?feedbackId=4711"));
    }

    public void Dispose()
    {
        World.Fresh();
        Environment.SetEnvironmentVariable("GAME_DEEPLINK", null);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        _server.Dispose();
        Directory.Delete(_saveDir, true);
    }

    [Fact]
    public void AgreedToTheGamesFilesAreKeptByTheServer()
    {
        World.Fresh();
        Host.SceneSetup.RegisterAll();
        Scenes.Load("LauncherScene");
        Frames.Run(5);
        Assert.True(InputFeed.Click("confirmButton"));
        World.RunUntil(() => _server.Log.ToString().Contains("finishUploadByDeeplink"), 600);

        string[] kept = Directory.GetFiles(Path.Combine(_server.StateDir, "uploads"), "feedback-4711.zip", SearchOption.AllDirectories);
        Assert.Single(kept);
        Assert.True(new FileInfo(kept[0]).Length > 0);
    }

    [Fact]
    public void TheScreensShowTheirTextsAndTheSuccessScreensOKLeadsToTheMap()
    {
        World.Launch();
        // the launcher waits under the question
        Assert.Equal("LauncherScene", Scenes.ActiveName);
        Assert.Equal("Upload Game Data", UnityEngine.Object.FindObjectOfType<DeepLinkAskUploadUserDataUI>().transform.Find("title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(InputFeed.Click("confirmButton"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>() != null);
        Frames.Run(1);
        DeepLinkUploadUserDataSuccessUI success = UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>();
        Assert.Equal("Success!", success.transform.Find("title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadingUserDataUI>());

        Assert.True(InputFeed.Click("okButton"));
        Frames.Run(600);
        Assert.Equal("MapScene", Scenes.ActiveName);
    }
}
