using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The task list's star bar: the stars spent on tasks fill it, and at its goal (GiftList) its gift
/// opens (OpenGiftView) with its awards.</summary>
public class TaskGiftTests : LaunchedGame
{
    [Fact]
    public void TheStarSpentOnTheDoorOpensTheFirstGift()
    {
        UserModel user = GameManager.Instance.User;
        MapPlayer.DoFirstTask();
        MapLevel.Win();
        MapPlayer.DoFirstTask();
        int cash = user.Cash;

        MapPlayer.OpenTaskList();
        World.RunUntil(() => Object.FindObjectOfType<OpenGiftView>() != null, 600);
        OpenGiftView view = Object.FindObjectOfType<OpenGiftView>();
        Assert.NotNull(view);
        Assert.Equal(cash + 100, user.Cash);
        Assert.Equal(1, user.StarInfo.GiftIndex);

        Frames.Run(60);
        view.OnClick();
        Frames.Run(120);
        Assert.Null(Object.FindObjectOfType<OpenGiftView>());
    }
}
