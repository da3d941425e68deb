/*
 * Order action for the Christmas end cutscene. Execute reads ChristmasOverModel and the activity
 * period and stops when there is no model, no over time, the cutscene counts as played, or the
 * activity is still running. If the over time has passed, it restores the character skin, marks
 * the cutscene played and destroys the map controller. Otherwise it makes sure a persistent
 * ChristmasActivityMapController exists. GetEndScenePath picks the cutscene prefab for the current
 * map.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class OrderActionChristmasOverCutscene : IOrderAction
{
    public const string CHRISTMAS_END_CUTSCENE_HOUSE = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End.prefab";
    public const string CHRISTMAS_END_CUTSCENE_IMIST = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End_IMist.prefab";
    public const string CHRISTMAS_END_CUTSCENE_ISLAND = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End_Island.prefab";
    public const string CHIRSTMAS_END_CUTSCENE_DOWNTOWN = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End_Downtown.prefab";

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ChristmasOverCutscene;
    }

    public bool Execute()
    {
        ChristmasOverModel dm = GameManager.Instance.User.GetDataModel<ChristmasOverModel>();
        if (dm == null)
        {
            return false;
        }
        // 活动状态
        if (dm.OverTime <= 0 || dm.HasPlayed)
        {
            return false;
        }
        ActivityPeriod period = ActivityManager.Instance.GetActivityPeriod(ActivityType.ChristmasLogin);
        if (period == ActivityPeriod.Started)
        {
            return false;
        }
        // Compared with the same TimeUtil clock that SetOverCutsceneTime uses.
        bool isOverActivity = dm.OverTime <= TimeUtil.GetUTCTimestamp(true);
        if (isOverActivity)
        {
            // 恢复圣诞装扮
            ChristmasActivityMapController.RecoverCharactorSkin();
            // 活动结束，不显示cutscene
            dm.HasPlayed = true;
            // Setting HasPlayed above also zeroes the model's Progress.
            if (ChristmasActivityMapController.Current != null)
            {
                MonoBehaviour.DestroyImmediate(ChristmasActivityMapController.Current.gameObject);
            }
            return false;
        }
        else
        {
            if (ChristmasActivityMapController.Current == null)
            {
                // Created only when none exists, and kept across scene loads. On this branch
                // `isOverActivity` is false, so Execute returns false.
                GameObject obj = new GameObject();
                obj.name = "ChristmasMap";
                obj.AddComponent<ChristmasActivityMapController>();
                MonoBehaviour.DontDestroyOnLoad(obj);
            }
        }
        return isOverActivity;
    }

    private string GetEndScenePath()
    {
        // On the Island map, the choice depends on whether task "T_IMEntranceEnterGate" is
        // finished: finished gives the Island prefab, otherwise the IMist prefab. Downtown gets
        // its own prefab, and any other map gets the house prefab.
        if (GameManager.Instance.User.CurrentMap == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                return CHRISTMAS_END_CUTSCENE_ISLAND;
            }
            return CHRISTMAS_END_CUTSCENE_IMIST;
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Downtown)
        {
            return CHIRSTMAS_END_CUTSCENE_DOWNTOWN;
        }
        return CHRISTMAS_END_CUTSCENE_HOUSE;
    }
}
