using System;
using System.IO;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The running activities as the game gets them at start from its server (the stand-in), whose schedule
/// runs the food truck from a minute ago for a day and the balloon from tomorrow on.</summary>
[Collection("Engine")]
public class ActivitiesTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(Schedule());

    private static string Schedule()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return "{\"activities\": ["
            + "{\"activityID\": 101, \"type\": \"DailyEvent_FoodTruck_B\", \"startAt\": " + (now - 60) + ", \"endAt\": " + (now + 86400) + ", \"duration\": 1440},"
            + "{\"activityID\": 102, \"type\": \"DailyEvent_Balloon_A\", \"startAt\": " + (now + 86400) + ", \"endAt\": " + (now + 2 * 86400) + ", \"duration\": 1440}]}";
    }

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtStartTheGameAsksTheServerForItsActivitiesAndKeepsTheRunningOne()
    {
        Assert.Contains("\"cmd\":\"getVaildActivityIDs\"", _server.Log.ToString());
        var controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
        Assert.NotNull(controller);
        Assert.Equal(ActivityPeriod.Started, controller.GetPeriod());
        Assert.Null(ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A));

        MTJSONObject saved = MTJSON.Deserialize(File.ReadAllText(Path.Combine(Application.persistentDataPath, "activity_conf.db")));
        Assert.Single(saved.list);
        Assert.Equal(101, saved.list[0].GetInt("activityID"));
        Assert.Equal("DailyEvent_FoodTruck_B", saved.list[0].GetString("type"));
    }
}
