/*
 * Maps level ids to progress icon ids from the LevelSupply config in a shared instance. Init reads
 * the single root's children: a LevelId of 0 supplies the rotation list, any other LevelId becomes
 * a per-level item, and children without LevelId are skipped. GetProgressID looks up the per-level
 * item first and falls back to the rotation. Results outside 2 to 10 are replaced with 6.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

public class LevelSupplyConfig
{
    private static LevelSupplyConfig _instance;

    private Dictionary<int, LevelSupplyConfItem> _items;

    private List<int> _loopOrder;

    public LevelSupplyConfig()
    {
        _items = new Dictionary<int, LevelSupplyConfItem>();
        _loopOrder = new List<int>();
    }

    public static LevelSupplyConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSupplyConfig();
            }
            return _instance;
        }
    }

    #region Init
    public void Init()
    {
        string configName = LevelSupplyEnumsFileEnum.LevelSupply.ToString();
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(configName).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelSupplyConfig::Init: Config should has only one object.");

            // 获取主节点，数据都在主节点下
            var itor = configDic.GetEnumerator();
            itor.MoveNext();

            Dictionary<string, MTJSONObject> root = itor.Current.Value.dict;
            if (root.Count > 0)
            {
                itor = root.GetEnumerator();
                // 一级节点 Id 1 2 3
                while (itor.MoveNext())
                {
                    int levelID;
                    LevelSupplyConfItem data;
                    
                    //Id 是 dictionary 的key，对我们没用，我们真正需要的是下一层的dic
                    MTJSONObject jo = itor.Current.Value;
                    if (jo.dict.ContainsKey("LevelId"))
                    {
                        levelID = jo["LevelId"].i;
                        if (levelID == 0)
                        {
                            // id == 0的配置是轮换配置
                            var ato = jo["ProgressIconId"].list.GetEnumerator();
                            while (ato.MoveNext())
                            {
                                _loopOrder.Add(ato.Current.i);
                            }
                        }
                        else
                        {
                            data = new LevelSupplyConfItem(jo);
                            // A repeated LevelId makes Dictionary.Add throw ArgumentException;
                            // Init never clears _items.
                            _items.Add(levelID, data);
                        }
                    }
                }
            }
            else
            {
                MTDebug.LogError("LevelSupplyConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("LevelSupplyConfig::Init: Config is null.");
        }
    }
    #endregion
    //返回对应进度ID
    public int GetProgressID(int levelID)
    {
        int ret = 0;
        LevelSupplyConfItem item;
        if (_items.TryGetValue(levelID, out item))
        {
            ret = item.progressIconId;
        }
        else
        {
            // Levels without their own entry cycle through the rotation: with rotation [2, 3, 4],
            // level 5 gives (5 - 1) % 3 = 1 and icon 3. levelID must be at least 1 here, because
            // C# % keeps the dividend's sign and a negative index throws.
            int index = (levelID - 1) % _loopOrder.Count;
            ret = _loopOrder[index];
        }
        //防止error.
        if (ret > 10 || ret <= 1)
        {
            ret = 6;
            MTDebug.LogError("LevelSupplyConfig::GetOrderProgerssID: Index is out of range.");
        }

        return ret;
    }
}

public class LevelSupplyConfItem
{
    public int progressIconId;     

    public LevelSupplyConfItem(MTJSONObject v)
    {
        // Falls back to 1 when ProgressIconId is absent, which GetProgressID then turns into 6.
        this.progressIconId = v.GetInt("ProgressIconId", 1);
    }
}
