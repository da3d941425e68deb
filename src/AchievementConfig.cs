/*
 * Maps each achievement id to the task ids that must all be finished, loaded from one named game
 * config, and grants the achievements whose tasks are done. Init must run first to fill the map.
 * TryGotAchievementIds then reads task status from the game's user model and passes newly met ids
 * to the social layer, skipping any id that layer already reports as completed.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;

public class AchievementConfig
{

    static AchievementConfig _instance;
    public static AchievementConfig Current
    {
        get {
            if (_instance == null)
            {
                _instance = new AchievementConfig();
            }
            return _instance;
        }
    }

    #region field

    /// <summary>
    /// Keyed by achievement id; each value lists the task ids from that entry's taskId array. Empty
    /// until Init runs.
    /// </summary>
    public Dictionary<string, List<string>> taskConditionAchievementIds = new Dictionary<string, List<string>>();

    #endregion

    #region Public Method
    
    /// <summary>
    /// 检测任务完成情况，判断是否已经达成成就
    /// </summary>
    public void TryGotAchievementIds()
    {
        UserModel user = GameManager.Instance.User;
        UnitySocial unity = Singleton<UnitySocial>.Instance;

        foreach (var conditon in taskConditionAchievementIds)
        {
            if (unity.HasCompletedAchievementId(conditon.Key))
            {
                continue;
            }
            // An achievement whose task list is empty keeps this true and is granted at once.
            bool isFinished = true;
            foreach (var taskId in conditon.Value)
            {
                if(user.GetTaskInfo(taskId).Status !=  TaskStatus.Finish)
                {
                    isFinished = false;
                    break;
                }
            }
            if(isFinished)
            {
                unity.AddCompletedAchievementId(conditon.Key);
            }
        }
    }

    public void Init(string confName)
    {
        LoadConfig(confName);
    }


    #endregion

    #region Private Method

    void LoadConfig(string confName)
    {
        taskConditionAchievementIds.Clear();
        Dictionary<string, MTJSONObject> dic = GameConfig.Instance.GetConfig(confName).dict;
        if (dic != null)
        {
            if (dic.Count != 1)
            {
                MTDebug.LogError("AchievementConfig::LoadConfig: Config should has only one object. confName = " + confName);
            }
            // Only the first top-level object is read; when there are several, the error above is
            // logged and the rest are ignored.
            var enumerator = dic.GetEnumerator();
            enumerator.MoveNext();
            var itor = enumerator.Current.Value.dict;
            if (itor.Count > 0)
            {
                foreach (var item in itor)
                {
                    List<string> taskIds = new List<string>();
                    // Each item's taskId must be an array of strings, and its order is kept in the
                    // list.
                    for (int i = 0; i < item.Value["taskId"].count; i++)
                    {
                        taskIds.Add(item.Value["taskId"].Get(i).s);
                    }
                    taskConditionAchievementIds.Add(item.Key, taskIds);
                }
            }
            else
            {
                MTDebug.LogError("AchievementConfig::LoadConfig: Config has no items. confName = " + confName);
            }
        }
        else
        {
            MTDebug.LogError("AchievementConfig::LoadConfig: Config is null. confName = " + confName);
        }
    }

    #endregion
}
