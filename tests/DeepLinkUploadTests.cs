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
        Environment.SetEnvironmentVariable("GAME_DEEPLINK", "matchington://uploaduserdata?feedbackId=1001");
        try
        {
            using (new SaveFolder())
            using (ServerStandIn server = new ServerStandIn())
            {
                World.Launch();
                Assert.Equal("LauncherScene", Scenes.ActiveName);
                UnityEngine.Object.FindObjectOfType<DeepLinkAskUploadUserDataUI>().OnButtonConfirmUploadClick();
                World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>() != null);
                DeepLinkUploadUserDataSuccessUI success = UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataSuccessUI>();
                Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadUserDataFailUI>());
                Assert.Null(UnityEngine.Object.FindObjectOfType<DeepLinkUploadingUserDataUI>());
                Assert.Equal("Success!", success.transform.Find("title").GetComponent<UnityEngine.UI.Text>().text);
                // the server keeps the zip and has marked it finished
                Assert.NotEmpty(Directory.GetFiles(server.StateDir, "feedback-1001.zip", SearchOption.AllDirectories));
                Assert.Contains("finishUploadByDeeplink", server.Log.ToString());

                success.OnButtonOKClick();
                Frames.Run(600);
                Assert.Equal("MapScene", Scenes.ActiveName);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DEEPLINK", null);
        }
    }
}
