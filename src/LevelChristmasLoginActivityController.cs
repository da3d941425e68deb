/*
 * Level-side hook for the Christmas login activity. It reports the ChristmasLogin type and chooses
 * the reward star prefab: variant 2 on bonus levels, variant 1 otherwise.
 */
using QuabeRex;
using UnityEngine;

public class LevelChristmasLoginActivityController : LevelActivityControllerGeneric<ChristmasLoginActivityController>
{
    public override ActivityType activityType
    {
        get
        {
            return ActivityType.ChristmasLogin;
        }
    }

    public override string GetLevelRewardStarPath()
    {
        if (QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus.IsBonusLevel())
        {
            return "Assets/Art/AbResources/Activity/ChristmasLogin/SkeletonHalloweenAward2.prefab";
        }
        return "Assets/Art/AbResources/Activity/ChristmasLogin/SkeletonHalloweenAward1.prefab";
    }
}
