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
    /// <summary>The same link at a second start: the server pays a key once, so its error box says it was collected and no
    /// coins come.</summary>
    [Fact]
    public void TheKeyClaimedAgainPaysNothingAndItsErrorBoxSaysSo()
    {
        UserModel user = GameManager.Instance.User;
        World.RunUntil(() => user.Cash != CommonConfig.initCash, 600);
        Player.Quit();
        World.Launch();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DeepLinkAwardErrorBox>() != null);
        DeepLinkAwardErrorBox box = UnityEngine.Object.FindObjectOfType<DeepLinkAwardErrorBox>();
        Assert.Equal("This gift has already been collected or has expired.", box.textLangMsg.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(CommonConfig.initCash + 50, GameManager.Instance.User.Cash);
    }
}
