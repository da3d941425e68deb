using System;
using EngineHost;
using Xunit;

/// <summary>The award link that the game was opened with (the host's --deeplink, handed over by the Android
/// activity), exchanged at the game server (the stand-in's deepLinkAwards.json) once the map is up.</summary>
[Collection("Engine")]
public class DeepLinkAwardTests : LaunchedGame
{
    private readonly ServerStandIn _server = OpenedWith(GameNames.Link("award?key=WELCOME50"));

    private static ServerStandIn OpenedWith(string link)
    {
        Environment.SetEnvironmentVariable("GAME_DEEPLINK", link);
        return new ServerStandIn(ServerStandIn.NoActivities);
    }

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
        Environment.SetEnvironmentVariable("GAME_DEEPLINK", null);
    }

    [Fact]
    public void TheLinksKeyIsExchangedAtTheServerForItsCoinsShownInItsGiftBox()
    {
        UserModel user = GameManager.Instance.User;
        World.RunUntil(() => user.Cash != CommonConfig.initCash, 600);
        Assert.Contains("\"hash\":\"WELCOME50\"", _server.Log.ToString());
        Assert.Equal(CommonConfig.initCash + 50, user.Cash);
        Frames.Run(60);
        Assert.NotNull(Objects.Find("OpenGiftView/_boxRoot").GetComponentInChildren<RewardBoxConfig>());
        Assert.Equal("Congratulations!", Objects.Find("OpenGiftView/_content").GetComponent<UnityEngine.UI.Text>().text);
    }
}
