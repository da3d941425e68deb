using System.Linq;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The notifications question: its text, and the answer tracked as the box closes.</summary>
public class NotificationsTests : LaunchedGame
{
    [Fact]
    public void AllowTracksTheAnswerAndClosesTheBox()
    {
        PopupPanelManager.Current.ShowNotiPromptBox(new NoticeBoxInfo(null, null));
        Frames.Run(60);
        NoticeBox box = Object.FindObjectOfType<NoticeBox>();
        Assert.Equal(LangConfig.Current.GetLangByKey("notification_disallowed"), box.transform.Find("content").GetComponent<Text>().text);
        int before = Firebase.Analytics.FirebaseAnalytics.Logged.Count(e => e.Key == "NotifySetting");
        box.OnConfirm();
        Frames.Run(60);
        Assert.Null(Object.FindObjectOfType<NoticeBox>());
        Assert.Equal(before + 1, Firebase.Analytics.FirebaseAnalytics.Logged.Count(e => e.Key == "NotifySetting"));
    }
}
