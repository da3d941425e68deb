using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The notifications question: its text, and the box closed by the answer.</summary>
public class NotificationsTests : LaunchedGame
{
    [Fact]
    public void AllowClosesTheBox()
    {
        PopupPanelManager.Current.ShowNotiPromptBox(new NoticeBoxInfo(null, null));
        Frames.Run(60);
        NoticeBox box = Object.FindObjectOfType<NoticeBox>();
        Assert.Equal(LangConfig.Current.GetLangByKey("notification_disallowed"), box.transform.Find("content").GetComponent<Text>().text);
        box.OnConfirm();
        Frames.Run(60);
        Assert.Null(Object.FindObjectOfType<NoticeBox>());
    }
}
