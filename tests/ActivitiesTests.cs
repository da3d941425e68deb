using System;
using System.Collections.Generic;
using System.IO;
using EngineHost;
using QuabeRex.Utils;
using Xunit;

public class ActivitiesTests
{
    [Fact]
    public void IceTruckOpensInItsDateWindowCountsWonLevelsAndPaysTheSecondScoop()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "activities-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            World.Launch();
            Assert.Equal("MapScene", Scenes.ActiveName);

            // The server's activity list: the event runs from a minute ago for a day.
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
            Assert.Equal(ActivityPeriod.Started, controller.GetPeriod());

            // The opening cutscene has no art here; it is taken as played.
            var model = controller.GetUserModel<FoodTruckActivityUserModel>();
            model.isOpenCutsceneTriggered = true;
            model.isOpenCutsceneFinished = true;
            Assert.Equal(ActivityStatus.Normal, controller.GetStatus());

            UserModel user = GameManager.Instance.User;
            int spoons = user.GetProp(PropsType.Spoon, true);
            LevelStatus level = user.LevelStatus;
            for (int i = 0; i < 2; i++)
            {
                ActivityManager.Instance.OnLevelStart(level);
                ActivityManager.Instance.OnLevelWin(level);
                ActivityManager.Instance.OnLevelComplete(level);
            }

            Assert.Equal(2, model.foodCount);
            Assert.Equal(spoons + 2, user.GetProp(PropsType.Spoon, true));
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }
}
