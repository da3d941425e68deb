using EngineHost;
using Xunit;

/// <summary>The game server's mails (the stand-in's mails.json: one with 50 coins, one without) in the player's mail box,
/// and a claimed one that the server, told of it, does not send again.</summary>
[Collection("Engine")]
public class MailsTests : LaunchedWithServer
{
    [Fact]
    public void TheServersMailsReachTheMailBoxAndAClaimedOneIsNotSentAgain()
    {
        Assert.Equal(2, MailManager.current.MailCount);
        MailData gift = MailManager.current.GetMailData("welcome-gift");
        Assert.NotNull(gift);
        int cash = GameManager.Instance.User.Cash;

        MailManager.current.Claim(gift);
        for (int i = 0; i < 120 && !Server.Log.ToString().Contains("replyMailIdAccept"); i++) Frames.Run(1);
        Assert.Equal(cash + 50, GameManager.Instance.User.Cash);
        Assert.Equal(1, MailManager.current.MailCount);

        LaunchInstalledAgain();
        Assert.Equal(1, MailManager.current.MailCount);
        Assert.Null(MailManager.current.GetMailData("welcome-gift"));
        Assert.NotNull(MailManager.current.GetMailData("welcome-note"));
    }
}
