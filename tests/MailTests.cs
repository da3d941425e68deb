using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The mail box, opened by the map's mail button once the task that unlocks it (T_EntranceGreetVisitor,
/// finished here from the cheat panel) is done: the task's local mail and the server stand-in's mails (mails.json).</summary>
[Collection("Engine")]
public class MailTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn();

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    private static void FinishTheUnlockingTask()
    {
        MapPlayer.Cheat("T_EntranceGreetVisitor", "Finish Task");
    }

    [Fact]
    public void TheBoxListsTheLocalAndTheServerMailsAndAServerMailsRewardIsClaimedOnce()
    {
        Assert.Null(Objects.Find("MapUIMailButton/Content"));
        FinishTheUnlockingTask();
        Assert.True(InputFeed.Click("MapUIMailButton/Content"));
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<MailBoxUI>());
        Assert.NotNull(Objects.Find("LocalMails_1"));
        Assert.NotNull(Objects.Find("welcome-note"));

        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        Assert.True(InputFeed.Click("welcome-gift/acceptButton"));
        Frames.Run(60);
        Assert.Equal("Thank you for playing: here are 50 coins.", Object.FindObjectOfType<MailLetterPaper>().Text_Content.text);
        Assert.True(InputFeed.Click("claimButton"));
        Frames.Run(200);
        Assert.Equal(cash + 50, user.Cash);
        Assert.Null(MailManager.current.GetMailData("welcome-gift"));
        Assert.Contains("\"cmd\":\"replyMailIdAccept\"", _server.Log.ToString());

        // not again after a restart: the coins kept in the save, the claimed mail not sent again, the other one still there
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + 50, GameManager.Instance.User.Cash);
        Assert.Null(MailManager.current.GetMailData("welcome-gift"));
        Assert.NotNull(MailManager.current.GetMailData("welcome-note"));
    }

    [Fact]
    public void TheVersionsMailIsNotShownForTheVersionInWhichTheBoxWasUnlockedAndItsCheatLetterIsClaimedOnce()
    {
        FinishTheUnlockingTask();
        Player.Quit();

        World.Launch();
        Assert.Null(Object.FindObjectOfType<MailLetterPaper>());
        MapPlayer.Cheat("", "添加版本更新邮件", 120);
        // the schedule's openings come one a start (each kept as seen): this start's is the time-limited decor's letter
        Assert.True(InputFeed.Click("TimeLimitedStartLetter/getKeyBtn"));
        Frames.Run(120);
        Assert.True(InputFeed.Click("TimeLimitedRoomIntro/closeBtn"));
        Frames.Run(120);
        MailLetterPaper letter = Object.FindObjectOfType<MailLetterPaper>();
        Assert.Equal("Thank you for updating the game! Here are 30 coins to welcome the new version.", letter.Text_Content.text);
        int cash = GameManager.Instance.User.Cash;
        Assert.True(InputFeed.Click("claimButton"));
        Frames.Run(200);
        Assert.Equal(cash + 30, GameManager.Instance.User.Cash);
        Player.Quit();

        World.Launch();
        Assert.Null(Object.FindObjectOfType<MailLetterPaper>());
        Assert.Equal(cash + 30, GameManager.Instance.User.Cash);
    }

    [Fact]
    public void AKeptLocalMailAndAClaimedMailsCountOutliveARestart()
    {
        FinishTheUnlockingTask();
        Player.Quit();

        World.Launch();
        Assert.True(InputFeed.Click("MapUIMailButton/Content"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("LocalMails_1/acceptButton"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("claimButton"));
        Frames.Run(200);
        Player.Quit();

        World.Launch();
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        Assert.True(InputFeed.Type("_inputField", "LocalMails_1"));
        Assert.True(InputFeed.Click("<color=#8B4232FF>add local mail</color>"));
        Assert.Null(MailManager.current.GetMailData("LocalMails_1"));
    }
}
