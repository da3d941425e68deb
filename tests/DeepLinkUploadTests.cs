using System;
using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The upload of the player's game data that a deep link asks for, to the server's stand-in.</summary>
public class DeepLinkUploadTests
{
    [Fact]
    public void UploadAskedByALinkIsConfirmedSentAndEndsOnTheSuccessScreenThenTheMap()
    {
        Environment.SetEnvironmentVariable("GAME_DEEP_LINK", "matchington://uploaduserdata?feedbackId=1001");
        try
        {
            using (new SaveFolder())
            using (GameServerStandIn server = new GameServerStandIn())
            {
                World.Launch();
                Assert.Equal("LauncherScene", Scenes.ActiveName);
                UnityEngine.Object.FindObjectOfType<DeepLinkAskUploadUserDataUI>().OnButtonConfirmUploadClick();
                World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>() != null);
                DeepLinkUploadUserDataSuccessUI success = UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>();
                Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataFailUI>());
                Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadingUserDataUI>());
                Assert.Equal("Success!", success.transform.Find("title").GetComponent<UnityEngine.UI.Text>().text);
                Assert.True(File.Exists(Path.Combine(server.State, "uploads", "1001.done")));
                Assert.True(new FileInfo(Path.Combine(server.State, "uploads", "1001.zip")).Length > 0);

                success.OnButtonOKClick();
                Frames.Run(600);
                Assert.Equal("MapScene", Scenes.ActiveName);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DEEP_LINK", null);
        }
    }

    [Fact]
    public void LinkOfAnUnknownFeedbackCloseTheUploadScreensAndTheGameGoesOn()
    {
        Environment.SetEnvironmentVariable("GAME_DEEP_LINK", "matchington://uploaduserdata?feedbackId=999");
        try
        {
            using (new SaveFolder())
            using (new GameServerStandIn())
            {
                World.Launch();
                UnityEngine.Object.FindObjectOfType<DeepLinkAskUploadUserDataUI>().OnButtonConfirmUploadClick();
                World.RunUntil(() => Scenes.ActiveName == "MapScene");
                Assert.Equal("MapScene", Scenes.ActiveName);
                Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadingUserDataUI>());
                Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>());
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DEEP_LINK", null);
        }
    }
}
