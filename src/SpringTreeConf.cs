/*
 * Loads the spring tree settings for each tree type: the water counts for each growth stage, the
 * lifetime in days and the award items. SpringTreeConf.Init fills treeConfItems from the table's
 * rows, and GetTreeConfItem finds the row for a tree type. That row's GetPeriodByWaterNum then
 * turns a water count into a growth period index from 0 to 3.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

[System.Serializable]
public class SpringTreeConfItem
{
    public SpringTreeType                   treeType;
    public int                              germinantNeedWaterCount;
    public int                              hasBranchNeedWaterCount;
    public int                              luxuriantNeedWaterCount;
    public float                            lifeTimeDays;
    public List<SystemAwardItem>            awardItems = new List<SystemAwardItem>();

    /// <summary>
    /// TreeType must name a SpringTreeType member, or Enum.Parse throws. The numeric columns are
    /// read with a default of 0, and each entry of the AwardItems list becomes a SystemAwardItem.
    /// </summary>
    public SpringTreeConfItem (MTJSONObject jsonData)
    {
        treeType = (SpringTreeType)System.Enum.Parse(typeof(SpringTreeType), jsonData.GetString("TreeType", string.Empty));
        germinantNeedWaterCount = jsonData.GetInt("GerminantNeedWaterCount", 0);
        hasBranchNeedWaterCount = jsonData.GetInt("HasBranchNeedWaterCount", 0);
        luxuriantNeedWaterCount = jsonData.GetInt("LuxuriantNeedWaterCount", 0);

        lifeTimeDays = jsonData.GetFloat("LifeTimeDays", 0);

        List<MTJSONObject> list = jsonData.Get("AwardItems").list;
        for (int i = 0; i < list.Count; i++)
        {
            awardItems.Add(new SystemAwardItem(list[i]));
        }
    }

    /// <summary>
    /// Compares waterNum against the three thresholds in order, so with ascending thresholds it
    /// returns how many of them have been reached. Example with 3, 6 and 10: 0 to 2 water gives 0,
    /// 3 to 5 gives 1, 6 to 9 gives 2, and 10 or more gives 3.
    /// </summary>
    public int GetPeriodByWaterNum (int waterNum)
    {
        if (waterNum < germinantNeedWaterCount)
        {
            return 0;
        }
        if (waterNum < hasBranchNeedWaterCount)
        {
            return 1;
        }
        if (waterNum < luxuriantNeedWaterCount)
        {
            return 2;
        }
        return 3;
    }
}

public class SpringTreeConf
{
    private static SpringTreeConf   _instance;
    public static SpringTreeConf    Instance { get { if (_instance == null) _instance = new SpringTreeConf(); return _instance; } }


    public List<SpringTreeConfItem> treeConfItems = new List<SpringTreeConfItem>();

    /// <summary>
    /// Appends to treeConfItems without clearing it, so a second call adds every row again.
    /// </summary>
    public void Init ()
    {
        string fileName = SpringSaleActivityConfigEnumsFileEnum.SpringTreeConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        if (configRows != null)
        {
            if (configRows.Count != 1)
            {
                MTDebug.LogError(string.Format("[SpringSale] Init: Config {0} should has only one object", fileName));
            }

            var enumerator1 = configRows.GetEnumerator();
            enumerator1.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator1.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator1 = items.GetEnumerator();
                while (enumerator1.MoveNext())
                {
                    MTJSONObject itemData = enumerator1.Current.Value;
                    SpringTreeConfItem item = new SpringTreeConfItem(itemData);
                    treeConfItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(string.Format("[SpringSale] {0}表格为空", fileName));
            }
        }
        else
        {
            MTDebug.LogError(string.Format("[SpringSale] {0}表格为空", fileName));
        }
    }

    /// <summary>
    /// Returns the first row for the tree type. When none exists it logs an error and returns null,
    /// so callers need a null check.
    /// </summary>
    public SpringTreeConfItem GetTreeConfItem (SpringTreeType treeType)
    {
        for (int i = 0; i < treeConfItems.Count; i++)
        {
            if (treeConfItems[i].treeType == treeType)
            {
                return treeConfItems[i];
            }
        }
        MTDebug.LogError(string.Format("[SpringSale] 配置表中不存在此类型的树{0}", treeType));
        return null;
    }
}
