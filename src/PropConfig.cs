/*
 * Loads the prop table into a lazily created singleton and answers questions about it. Each
 * PropItem is keyed by the pair (id, type). Lookups by enum value go through GetPropItemByEnum: a
 * StartPropType becomes type 1, a PropsType becomes type 2, and the enum's integer value is used
 * as the id. Unlock checks, unlock levels and initial counts are all derived from the item that
 * lookup finds.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using System;
using QuabeRex;

[Serializable]
public class PropItem
{
    public int id;
    public int type;
    public int num;
	public int price;

    public int UnlockLevel
    {
        get;
        set;
    }

    public int InitNum
    {
        get;
        set;
    }

	public override string ToString()
	{
		return string.Format("[PropItem] id = {0}, type = {1}, num = {2}, price = {3}, UnlockLevel={4}, InitNum={5}", id, type, num, price, UnlockLevel, InitNum);
	}
}

// 道具配置
public class PropConfig
{
	private static PropConfig _instance;
    /// <summary>
    /// The list stays null until Init finds at least one row, so every reader checks for null
    /// first.
    /// </summary>
    public List<PropItem> items;

    private PropConfig()
    {

    }

    public static PropConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PropConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each call replaces the whole list. Every row must contain the id, type, num, price, unlockLv
    /// and initNum keys, or the indexer throws.
    /// </summary>
    public void Init()
    {
    	string confName = PropConfEnumsFileEnum.PropConf.ToString();
    	Dictionary<string, MTJSONObject> configs = Singleton<GameConfig>.Instance.GetConfig(confName).dict;
        if (configs == null)
        {
            MTDebug.LogError("PropConfig::Init: Config is null.");
            return;
        }

        if (configs.Count != 1)
        {
            MTDebug.LogError("PropConfig::Init: Config should has only one object.");
        }
        Dictionary<string, MTJSONObject>.Enumerator enumer = configs.GetEnumerator();
        enumer.MoveNext();
        Dictionary<string, MTJSONObject> dicData = enumer.Current.Value.dict;

        if (dicData.Count > 0)
        {
            items = new List<PropItem>(dicData.Count);
            enumer = dicData.GetEnumerator();
            while (enumer.MoveNext())
            {
                Dictionary<string, MTJSONObject> dicItem = enumer.Current.Value.dict;
                PropItem item = new PropItem();
                item.id = dicItem["id"].i;
                item.type = dicItem["type"].i;
                item.num = dicItem["num"].i;
                item.price = dicItem["price"].i;
                item.UnlockLevel = dicItem["unlockLv"].i;
                item.InitNum = dicItem["initNum"].i;

                items.Add(item);
            }
        }
        else
        {
            MTDebug.LogError("PropConfig::Init: Config has no items.");
        }
    }

    /// <summary>
    /// The search is linear and returns the first item whose id and type both match. It returns
    /// null when there is no match or no list.
    /// </summary>
    public PropItem GetPropPayItem(int id, int type)
    {
        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                PropItem item = items[i];
                if (item.id == id && item.type == type)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public bool IsPropUnlock(object curType, int lv)
    {
        bool isUnlock = false;
        PropItem prop = GetPropItemByEnum(curType);
        // The current level is shifted by one before the comparison. For example, UnlockLevel 5
        // unlocks at lv 4 (4 + 1 >= 5) but not at lv 3. An UnlockLevel of 0 or less never unlocks,
        // and neither does a type that is not in the table.
        if (prop != null && lv + 1 >= prop.UnlockLevel && prop.UnlockLevel >0)
        {
            isUnlock = true;
        }
        return isUnlock;
    }

    public int GetPropUnlockLevel(object curType)
    {
        PropItem prop = GetPropItemByEnum(curType);
        if (prop != null)
        {
            return prop.UnlockLevel;
        }
        // 10000 is returned for types that are not in the table.
        return 10000;
    }

    public int GetPropInitNum(object curType)
    {
        int initNum = 0;
        PropItem prop = GetPropItemByEnum(curType);
        if (prop != null)
        {
            initNum = prop.InitNum;
        }
        return initNum;
    }

    /// <summary>
    /// Any other argument type gets -1, so it only matches a row whose type is -1. The (int)
    /// unboxing works for a boxed enum whose underlying type is int.
    /// </summary>
    private PropItem GetPropItemByEnum(object curType)
    {
        int propType = -1;
        if (curType is StartPropType)
        {
            propType = 1;
        }
        else if (curType is PropsType)
        {
            propType = 2;
        }
        return  GetPropPayItem((int)curType, propType);
    }

}
