/*
 * Maps activity types to level-side controllers and asks them, in ActivityManager's order, whether
 * to show a quit confirmation or a reward screen before the star award. The map is filled once in
 * the constructor. Each query skips types with no level controller or whose statue is not Normal,
 * and acts on the first controller that accepts. OneShowedOverLevelRewardUIBeforeStarAward chains
 * these screens: when one finishes the next is tried, and when none is left, control goes back to
 * RewardPanelController.
 */
using System.Collections.Generic;
using QuabeRex;

public class LevelActivityManager
{
    public const string QUIT_CLOSE_EVENT = "LevelActivityManager_CLOSE_EVENT";

    /// <summary>
    /// One level controller per ActivityType; types not registered in OnInit are skipped by every
    /// query.
    /// </summary>
    Dictionary<ActivityType, LevelActivityController> _controllerDic = new Dictionary<ActivityType, LevelActivityController>();

    public LevelActivityManager()
    {
        OnInit();
    }

    public T GetLevelActivityController<T>(ActivityType type) where T : LevelActivityController
    {
        if (_controllerDic.ContainsKey(type))
        {
            // as T returns null when the stored controller is not a T, just as for a missing key.
            return _controllerDic[type] as T;
        }
        return null;
    }

    public LevelActivityController GetLevelActivityController(ActivityType type)
    {
        if (_controllerDic.ContainsKey(type))
        {
            return _controllerDic[type];
        }
        return null;
    }

    public bool TryShowQuitConfirm(LevelQuitSource source)
    {
        // This is stored before any check, even when the method returns false, so the quit panel
        // that opens reads it in its close and keep-playing handlers.
        LevelActivityQuitConfirm.quitSource = source;

		var activityList = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (activityList == null || activityList.Count == 0)
            return false;

        foreach (var activity in activityList)
        {
			if(activity == null)
				continue;

            var controller = GetLevelActivityController(activity.GetActivityType());
            if (controller == null)
                continue;
            // Only controllers whose statue is Normal are asked; the first one in ActivityManager
            // order that accepts wins and the rest are skipped.
            if (controller.statue != LevelActivityController.Statue.Normal)
                continue;
            if (controller.CanShowQuitConfirmBox(source))
            {
                controller.ShowQuitConfirm(source);
                return true;
            }
        }
        return false;
    }

    public bool TryLevelRewardUIBeforeStarAward()
    {
        var activityList = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (activityList == null || activityList.Count == 0)
            return false;

        foreach (var activity in activityList)
        {
			if(activity == null)
				continue;
			
            var controller = GetLevelActivityController(activity.GetActivityType());
            if (controller == null)
                continue;
            if (controller.statue != LevelActivityController.Statue.Normal)
                continue;
            if (controller.CanShowLevelRewardUIBeforeStarAward())
            {
                controller.ShowLevelRewardUIBeforeStarAward();
                return true;
            }
        }
        return false;
    }

    public bool HasLevelRewardUIBeforeStarAward()
    {
        // Applies the same filters as TryLevelRewardUIBeforeStarAward but shows nothing; both must
        // stay in step for this answer to match what Try does.
        var activityList = QuabeRex.Singleton<ActivityManager>.Instance.GetOrderAllControllers();
        if (activityList == null || activityList.Count == 0)
            return false;

        foreach (var activity in activityList)
        {
            if (activity == null)
                continue;

            var controller = GetLevelActivityController(activity.GetActivityType());
            if (controller == null)
                continue;
            if (controller.statue != LevelActivityController.Statue.Normal)
                continue;
            if (controller.CanShowLevelRewardUIBeforeStarAward())
            {
                return true;
            }
        }
        return false;
    }

    public void OneShowedOverLevelRewardUIBeforeStarAward()
    {
        if (!TryLevelRewardUIBeforeStarAward())
        {
            // When no further controller shows a screen, the reward panel resumes at
            // WaitingLevelRewardPanel.
            RewardPanelController.current.Excute(RewardPanelController.ExcuteStatues.WaitingLevelRewardPanel);
        }
    }

    void OnInit()
    {
        // Dictionary.Add throws on a repeated key, so each type can be registered only once.
        _controllerDic.Add(ActivityType.HappyCooking, new LevelBakeActivityController());
        _controllerDic.Add(ActivityType.SaveMoney_B, new LevelSaveMoneyActivityController());
        _controllerDic.Add(ActivityType.BranchLevelEvent, new LevelBeachActivityController());
		_controllerDic.Add(ActivityType.ToyCarEvent, new LevelToyCarRacingActivityController());
        _controllerDic.Add(ActivityType.DailyEvent_Balloon_A, new LevelBalloonActivityController());
        _controllerDic.Add(ActivityType.Halloween_Event_A, new LevelHalloweenActivityController());
        _controllerDic.Add(ActivityType.SnowballEvent, new LevelSnowBallActivityController());
        _controllerDic.Add(ActivityType.AnimalballEvent, new LevelAnimalBallEventActivityController());
        _controllerDic.Add(ActivityType.DailyEvent_LuckyStreak, new LevelLuckyStreakActivityController());
        _controllerDic.Add(ActivityType.DailyEvent_GuitarStreak, new LevelGuitarStreakActivityController());
        _controllerDic.Add(ActivityType.DailyEvent_Ducks, new LevelFindDuckActivityController());
        _controllerDic.Add(ActivityType.TimeLimitedDecor, new LevelTimeLimitedDecorActivityController());
        _controllerDic.Add(ActivityType.JuicerEvent, new LevelJuicerActivityController());
        _controllerDic.Add(ActivityType.ChristmasLogin, new LevelChristmasLoginActivityController());
        _controllerDic.Add(ActivityType.OpenPresent, new OpenPresentActivityLevelController());
    }
}
