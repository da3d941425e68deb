using System.IO;
using System.Text.RegularExpressions;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The user-data sync at a resume: the server's newer progress of this device offered beside the local
/// one, and taken after the confirm box.</summary>
public class UserSyncTests
{
    [Fact]
    public void ServerProgressOfThisDeviceIsOfferedAndTakenAfterTheConfirmBox()
    {
        using (GameServerStandIn server = new GameServerStandIn())
        {
            string devId, kept;
            using (new SaveFolder())
            {
                World.Launch();
                devId = GameManager.Instance.User.devId;
                kept = Path.Combine(server.State, "users", devId + ".json");
                // the first save sends its progress at a resume
                Player.Pause(true);
                Player.Pause(false);
                World.RunUntil(() => File.Exists(kept) && File.ReadAllText(kept).Contains("\"cash\""));
                Assert.Null(Object.FindObjectOfType<UserSyncChooseBox>());
            }
            // what the server kept of it: another coin count
            File.WriteAllText(kept, Regex.Replace(File.ReadAllText(kept), "\"cash\":\\d+", "\"cash\":900"));

            using (new SaveFolder())
            {
                World.Launch();
                Assert.Equal(devId, GameManager.Instance.User.devId);
                Player.Pause(true);
                Player.Pause(false);
                World.RunUntil(() => Object.FindObjectOfType<UserSyncChooseBox>() != null);
                UserSyncChooseBox choose = Object.FindObjectOfType<UserSyncChooseBox>();
                Assert.Equal("500", choose.transform.Find("local/_localCash").GetComponent<Text>().text);
                Assert.Equal("900", choose.transform.Find("server/_serverCash").GetComponent<Text>().text);

                choose.OnChooseServer();
                Frames.Run(60);
                Object.FindObjectOfType<UserSyncConfirmBox>().OnConfirm();
                Frames.Run(60);
                Assert.Null(Object.FindObjectOfType<UserSyncChooseBox>());
                Assert.Equal(900, GameManager.Instance.User.Cash);
            }
        }
    }
}
