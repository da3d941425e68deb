using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public static class ChristmasConfigEnums
{
    public static readonly string[] fileNames = new string[] { "ChristmasRewardConfig" };
}

public class ChristmasConfig
{
    private static ChristmasConfig _instance;

    public ChristmasConfigRewardItem[] items;
    
    public ChristmasConfig()
    {
    }
    
    public static ChristmasConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChristmasConfig();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// Rebuilds items from scratch on every call. When the config holds more than one object, only
    /// the first is read; the count check just logs.
    /// </summary>
    public void Init()
    {
        string fileName = ChristmasConfigEnums.fileNames[0];
        Dictionary<string, MTJSONObject> ltConfig = null;
        ltConfig = GameConfig.GetConfigCompeleteScene(fileName);

        if (ltConfig != null)
        {

            if(ltConfig.Count != 1)
            {
                MTDebug.LogError("ChristmasConfig::Init: Config should has only one object.");
            }
            
            Dictionary<string, MTJSONObject>.Enumerator enumerator = ltConfig.GetEnumerator();
            enumerator.MoveNext();

            Dictionary<string, MTJSONObject> rewardItem = enumerator.Current.Value.dict;
            // Item positions follow the enumeration order of the reward object's entries; the
            // array length always equals the entry count.
            items = new ChristmasConfigRewardItem[rewardItem.Count];
            if (rewardItem.Count > 0)
            {
                int count = 0;
                enumerator = rewardItem.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> rewardItemData = enumerator.Current.Value.dict;

                    items[count] = new ChristmasConfigRewardItem(rewardItemData);

                    count++;
                }
            }
            else
            {
                MTDebug.LogError("ChristmasConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("ChristmasConfig::Init: Config is null.");
        }
    }
    
    /// <summary>
    /// Init must have run first; index must lie in 0..items.Length-1.
    /// </summary>
    public ChristmasConfigRewardItem GetAwardAtIndex(int index)
    {
        return items[index];
    }
}
