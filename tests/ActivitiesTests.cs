using System;
using System.Collections.Generic;
using System.IO;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

public class ActivitiesTests
{
    [Fact]
    public void IceTruckOpensInItsDateWindowCountsWonLevelsAndPaysTheSecondScoop()
    {
        InFreshSave(() =>
        {
            var controller = LaunchWithFoodTruck();
            Assert.Equal(ActivityPeriod.Started, controller.GetPeriod());

            // The opening cutscene has no art here; it is taken as played.
            var model = controller.GetUserModel<FoodTruckActivityUserModel>();
            model.isOpenCutsceneTriggered = true;
            model.isOpenCutsceneFinished = true;
            Assert.Equal(ActivityStatus.Normal, controller.GetStatus());

            UserModel user = GameManager.Instance.User;
            int spoons = user.GetProp(PropsType.Spoon, true);
            WinLevels(2);

            Assert.Equal(2, model.foodCount);
            Assert.Equal(spoons + 2, user.GetProp(PropsType.Spoon, true));
        });
    }

    [Fact]
    public void TheRunningActivitysEntryOnTheMapOpensItsMainScreenShowingItsProgress()
    {
        InFreshSave(() =>
        {
            var model = LaunchWithFoodTruck().GetUserModel<FoodTruckActivityUserModel>();
            model.isOpenCutsceneTriggered = true;
            model.isOpenCutsceneFinished = true;
            WinLevels(2);
            // Back on the map (its loading screen ends), the running activity's entry slides in.
            HopEnvController.Current.OnLoadingFinishedBeforeAnim(false);
            Frames.Run(60);
            FoodTruckActivityEntry entry = FoodTruckActivityEntry.Instance;
            Assert.True(entry != null && entry.gameObject.activeInHierarchy);

            // Its button (wired in the editor; the host's press does the same) opens the main screen.
            entry.OnClick();
            Frames.Run(60);
            FoodTruckActivityMainUI box = UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>();
            Assert.NotNull(box);
            // Two scoops: the next reward slot is the one of five, and the screen took the count as seen.
            Assert.Equal("LV.5", box.giftBoxLevel.text);
            Assert.True(box.giftBoxImages[1].activeSelf && !box.giftBoxImages[0].activeSelf);
            Assert.Equal(2, model.foodCountLastMainUIShown);

            box.ClosePanel();
            Frames.Run(60);
            Assert.False(box.gameObject.activeInHierarchy);
            Assert.False(UIBoxOverlay.HasBox());
            Assert.Equal("MapScene", Scenes.ActiveName);
        });
    }

    private static void InFreshSave(Action body)
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "activities-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            body();
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }

    /// <summary>The map, and the server's activity list with the food truck running from a minute ago for a day.</summary>
    private static FoodTruckActivityController LaunchWithFoodTruck()
    {
        World.Launch();
        Assert.Equal("MapScene", Scenes.ActiveName);
        long now = TimeUtil.GetUTCTimestamp(true);
        MTJSONObject config = MTJSONObject.CreateDict();
        config.Add("activityID", 101);
        config.Add("type", ActivityType.DailyEvent_FoodTruck_B.ToString());
        config.Add("startAt", now - 60);
        config.Add("endAt", now + 24 * 3600);
        config.Add("duration", 24 * 60);
        ActivityManager.Instance.OnResponseActivitiesInfo(new List<MTJSONObject> { config }, now);
        Frames.Run(120);
        var controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
        Assert.NotNull(controller);
        return controller;
    }

    private static void WinLevels(int count)
    {
        LevelStatus level = GameManager.Instance.User.LevelStatus;
        for (int i = 0; i < count; i++)
        {
            ActivityManager.Instance.OnLevelStart(level);
            ActivityManager.Instance.OnLevelWin(level);
            ActivityManager.Instance.OnLevelComplete(level);
        }
    }
}
