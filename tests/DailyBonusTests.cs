using System;
using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The daily bonus (OrderActionDailyBonus on the map's start, DailyBonusBox): open from level 5 (CommonConf) once
/// a day (1440 minutes) has passed since install, then once a new day of the server's time comes; the user's time is moved
/// on the server stand-in from the cheat panel (/movetime) and the game started again on the same save folder. The box's
/// reward icon grows in by its curve; its claim closes it.</summary>
[Collection("Engine")]
public class DailyBonusTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn();

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    // The cheat panel's time field is a wall time at UTC-8.
    private static void MoveUserTimeAndStartAgain(int days, string level)
    {
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        if (level != null)
        {
            Assert.True(InputFeed.Type("_inputField", level));
            Assert.True(InputFeed.Click("Unlock Level"));
        }
        Assert.True(InputFeed.Type("userTimeText", DateTime.UtcNow.AddHours(-8).AddDays(days).ToString("yyyy/MM/dd HH:mm:ss")));
        Assert.True(InputFeed.Click("userTimeSetButton"));
        Frames.Run(5);
        Player.Pause(true);
        Frames.Run(2);
        World.Launch();
        // the server keeps the copy that the run before sent: this device's own (further on) is kept
        UserSyncChooseBox sync = UnityEngine.Object.FindObjectOfType<UserSyncChooseBox>();
        if (sync != null)
        {
            sync.OnChooseLocal();
            Frames.Run(60);
        }
    }

    private static DailyBonusBox Box()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyBonusBox>() != null, 300);
        DailyBonusBox box = UnityEngine.Object.FindObjectOfType<DailyBonusBox>();
        if (box != null) Frames.Run(60);
        return box;
    }

    // The claim button shows once the box's Spine animation raises its "chuxian" event (from the skeleton data the
    // prefab names); its click flies the reward and closes the box.
    private static void ClaimAndClose()
    {
        World.RunUntil(() => InputFeed.Click("_claimButton"), 600);
        Frames.Run(300);
        Assert.Null(UnityEngine.Object.FindObjectOfType<DailyBonusBox>());
    }

    [Fact]
    public void FromLevelFiveADayAfterInstallTheBoxGivesDayOnesRewardAndTheNextDayDayTwos()
    {
        // the first day of a new player: no box
        Assert.Null(Box());
        int cash = GameManager.Instance.User.Cash;
        MoveUserTimeAndStartAgain(2, "5");
        DailyBonusBox box = Box();
        Assert.NotNull(box);
        Assert.Equal(cash + 10, GameManager.Instance.User.Cash);
        Assert.Equal(2, GameManager.Instance.User.dailybonus.dayIndex);
        // the reward's icon grows from nothing by its curve (CurveTemplate/DailyBonus_Reward) to its full size
        Transform icon = box.transform.Find("_upperRewardsRoot/reward0");
        World.RunUntil(() => icon.localScale.x > 0.99f, 600);
        Assert.Equal(1f, icon.localScale.x, 2);
        Assert.Equal(1f, icon.localScale.y, 2);
        ClaimAndClose();

        // the same day again: no box
        MoveUserTimeAndStartAgain(2, null);
        Assert.Null(Box());
        MoveUserTimeAndStartAgain(3, null);
        Assert.NotNull(Box());
        Assert.Equal(cash + 30, GameManager.Instance.User.Cash);
        ClaimAndClose();
    }
}
