using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>Lives that a friend's device asks for and sends (askGift, sendGift) in this player's mail box, as the server's
/// mails: taken or sent back through the mail box, once each.</summary>
[Collection("Engine")]
public class FriendLivesMailTests : LaunchedWithServer
{
    private const string Neighbour = "a1b2c3d4e5f60718293a4b5c6d7e8f90";

    // A request of another device's game to the gateway, as it sends it; the server's answer.
    private static string Post(string cmd, string devId, string fields)
    {
        using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
            return http.PostAsync(System.Environment.GetEnvironmentVariable("GAME_HTTP_BASE") + "/gateway/v1", new System.Net.Http.StringContent(
                "{\"cmd\":\"" + cmd + "\",\"devId\":\"" + devId + "\",\"fbId\":\"\"" + fields + "}")).Result.Content.ReadAsStringAsync().Result;
    }

    private void LaunchAgain(int mails)
    {
        Player.Quit();
        World.Launch();
        World.RunUntil(() => MailManager.current.MailCount == mails);
    }

    private static MailData Only(MailBoxUI.TabType tab)
    {
        return Assert.Single(MailManager.current.GetMailListByType(tab));
    }

    /// <summary>A neighbour's device asks this one for a life and sends it one (askGift, sendGift): on the next start both are
    /// mails from the neighbour; the life accepted adds a life, the ask accepted goes back to the server
    /// (replyMailIdAccept) to send the neighbour one; neither comes again.</summary>
    [Fact]
    public void ANeighboursAskAndLifeComeAsMailsAndTheAcceptedAskSendsALifeBack()
    {
        string me = SystemInfo.deviceUniqueIdentifier;
        Post("askGift", Neighbour, ",\"friends\":[\"" + me + "\"]");
        Post("sendGift", Neighbour, ",\"receivers\":[\"" + me + "\"]");
        MapPlayer.Cheat("", "-1 Life");
        LaunchAgain(4);
        MailData ask = Only(MailBoxUI.TabType.GiftRequest), life = Only(MailBoxUI.TabType.Gift);
        Assert.Equal(Neighbour, ask.FromUid);
        Assert.Equal(Neighbour, life.FromUid);
        int lives = GameManager.Instance.User.EnergyStatus.Energy;

        MailManager.current.Accept(life.ID);
        MailManager.current.Accept(ask.ID);
        Assert.Equal(lives + 1, GameManager.Instance.User.EnergyStatus.Energy);
        // the accepted ask goes back to the server, which sends the neighbour the life
        string reply = null;
        World.RunUntil(() => (reply = System.Array.Find(Server.Log.ToString().Split('\n'), line => line.Contains("\"mailIdList\":[\"" + ask.ID + "\"]"))) != null);
        Assert.Contains("\"cmd\":\"replyMailIdAccept\"", reply);
        LaunchAgain(2);
        Assert.Empty(MailManager.current.GetMailListByType(MailBoxUI.TabType.Gift));
        Assert.Empty(MailManager.current.GetMailListByType(MailBoxUI.TabType.GiftRequest));
    }

    /// <summary>A life sent while the lives are full is not taken (the full-lives notice) and comes again at the next start.</summary>
    [Fact]
    public void ALifeNotTakenWithFullLivesComesAgain()
    {
        Post("sendGift", Neighbour, ",\"receivers\":[\"" + SystemInfo.deviceUniqueIdentifier + "\"]");
        LaunchAgain(3);
        string id = Only(MailBoxUI.TabType.Gift).ID;
        MailManager.current.Accept(id);
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<Alert>());
        Assert.True(MailManager.current.HasMail(id));
        LaunchAgain(3);
        Assert.Equal(Neighbour, Only(MailBoxUI.TabType.Gift).FromUid);
    }
}
