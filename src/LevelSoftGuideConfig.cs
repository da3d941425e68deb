/*
 * Loads soft guide entries from levelSoftGuideConf into a shared instance, keyed by obstacle type.
 * It also keeps the obstacle types in a separate list, ordered by the level TutorManager assigns
 * to each type. Init clears both collections, reads the single root object, then sorts. The sort
 * needs TutorManager's levelSceneElementTypeLvDict to be filled beforehand; otherwise the list
 * keeps config order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Utils;
using System;
//记录 当前等级关卡 elementGuide的配置 
public class LevelSoftGuideConfig
{
    private static LevelSoftGuideConfig _instance = null;
    public static LevelSoftGuideConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSoftGuideConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, LevelSoftGuideConfigItem> _items = new Dictionary<string, LevelSoftGuideConfigItem>();
    public LevelSoftGuideConfigItem GetItem(string obstacleType)
    {
        // Returns null for an unknown type rather than throwing.
        if (_items.ContainsKey(obstacleType))
        {
            return _items[obstacleType];
        }
        return null;
    }

    private List<string> _elementGuideSorted = new List<string>();
    public List<string> ElementGuideSorted
    {
        get { return _elementGuideSorted; }
    }
    #region Init
    public void Init()
    {
        _items.Clear();
        _elementGuideSorted.Clear();
        string configName = "levelSoftGuideConf";
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(configName).dict;
        if (configDic != null)
        {
            // A root count other than one stops loading, leaving both collections empty.
            if (configDic.Count != 1)
            {
                MTDebug.LogError("levelSoftGuideConf::Init: Config should has only one object.");
                return;
            }
            var itor = configDic.GetEnumerator();
            itor.MoveNext();
            Dictionary<string, MTJSONObject> root = itor.Current.Value.dict;
            var it = root.GetEnumerator();
            while (it.MoveNext())
            {
                LevelSoftGuideConfigItem item = new LevelSoftGuideConfigItem();
                // A missing ObstacleType yields an empty string, which is then used as the key.
                item.ObstacleType = it.Current.Value.GetString("ObstacleType", string.Empty);
                List<MTJSONObject> guides = it.Current.Value.Get("guideContents").list;
                item.GuideContents = new List<string>();
                for (int i = 0; i < guides.Count; i++)
                {
                    item.GuideContents.Add(guides[i].s);
                }
                // For a repeated obstacle type the first entry is kept and later ones are logged
                // and dropped, so the list and the dictionary hold the same types.
                if (_items.ContainsKey(item.ObstacleType))
                {
                    MTDebug.LogError("[levelSoftGuideConf] ObstacleType repeat : " + item.ObstacleType);
                    continue;
                }
                _items.Add(item.ObstacleType, item);
                _elementGuideSorted.Add(item.ObstacleType);
            }

            Sort();
        }
        else
        {
            MTDebug.LogError("levelSoftGuideConf::Init: Config is null.");
        }       
    }
    #endregion
    private void Sort()
    {
        // Either failed check logs and returns, leaving the types in config order.
        if (TutorManager.Instance == null)
        {
            MTDebug.LogError("[LevelSoftGuideConfig] TutorManager.Instance is null!");
            return;
        }

        if (TutorManager.Instance.levelSceneElementTypeLvDict == null || TutorManager.Instance.levelSceneElementTypeLvDict.Count == 0)
        {
            MTDebug.LogError("[LevelSoftGuideConfig] TutorManager's config has not init!");
            return;
        }
        
        _elementGuideSorted.Sort(new SoftGuideCompare());
	}
    
    private class SoftGuideCompare : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            //[障碍物类型] >> [障碍物等级]
            if(!TutorManager.Instance.levelSceneElementTypeLvDict.ContainsKey(x))
            {
                MTDebug.LogError("[LevelSoftGuideConfig] TutorManager.Instance.levelSceneElementTypeLvDict not contains : " + x);
                return 0;
            }
            if(!TutorManager.Instance.levelSceneElementTypeLvDict.ContainsKey(y)) {
                return 0;
            }
            // Orders ascending by level: with levels 3 and 7 for x and y the result is -4, so x
            // comes first. A type missing from the dictionary compares equal to everything, and
            // only a missing x is logged.
            return TutorManager.Instance.levelSceneElementTypeLvDict[x] - TutorManager.Instance.levelSceneElementTypeLvDict[y];
        }
    }		
}

public class LevelSoftGuideConfigItem
{
    public string ObstacleType;
    public List<string> GuideContents;
}
