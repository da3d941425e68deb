/*
 * Singleton holding two plant-skin tables that Init builds from the PlantConfig and
 * PlantSkinConfig game configs. One maps each enum field name to the indices found across all
 * plant items; the other maps each new skin id to the old skin keys it replaces. GetNewSkinId
 * searches the second table to turn an old key plus an index into a new id, and
 * UpdatePlantSkinIndex applies that to a whole set of old indices. Both read the Instance
 * singleton, so Init must have run on it first. The constructor is public, so a separately created
 * object has its own empty tables.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class PlantConfig
{
    //<植物id,老皮肤的（集合）>
    Dictionary<int, List<string>> _plantOldSkins;

    public Dictionary<int, List<string>> plantOldSkins
    {
        get { return _plantOldSkins; }
    }


    // KeyPlantConfigEnum，<index>
    Dictionary<string, List<int>> _plantSkinIndexOrder;

    public Dictionary<string, List<int>> plantSkinIndexOrder
    {
        get { return _plantSkinIndexOrder; }
    }

    static PlantConfig _instance;

    /// <summary>
    /// 实例对象
    /// </summary>
    public PlantConfig()
    {

    }


    /// <summary>
    /// 获取单利
    /// </summary>
    public static PlantConfig Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PlantConfig();

            return _instance;
        }
    }

    /// <summary>
    /// 老版本（旧版本menu导的）植物皮肤Key获取新配置下的皮肤ID
    /// </summary>
    /// <param name="skinKey">老配置：PlantMenu Save ShowID</param>
    /// <param name="index">KeyPlantConfigEnum 下的KEY(index)</param>
    /// <returns>如果出错 返回-1</returns>
    public int GetNewSkinId(string skinKey, int index)
    {
        if (_plantOldSkins == null)
        {
            MTDebug.LogError("_plantOldSkins is null!!");
            return -1;
        }

        // For example, skinKey "Rose" and index 3 give "Rose_3".
        string oldSkinKey = skinKey + "_" + index;

        //循环查询
        foreach (var Skin in _plantOldSkins)
        {
            if (Skin.Value.Contains(oldSkinKey))
            {
                return Skin.Key;
            }
        }

        return -1;
    }

    /// <summary>
    /// 初始化对象
    /// </summary> 
    public void Init()
    {
        if (_plantOldSkins == null)
        {
            _plantOldSkins = new Dictionary<int, List<string>>();
        }

        if (_plantSkinIndexOrder == null)
        {
            _plantSkinIndexOrder = new Dictionary<string, List<int>>();
        }

        // Both tables are cleared after being created if needed, so a second Init call rebuilds
        // them instead of adding to them.
        _plantSkinIndexOrder.Clear();

        _plantOldSkins.Clear();

        string fileName = "PlantConfig";
        Dictionary<string, MTJSONObject> dataDic = null;

        dataDic = GameConfig.GetConfigCompeleteScene(fileName);

        //获取数据
        if (dataDic != null)
        {
            //判断有没有数据
            if (dataDic.Count != 1)
            {
                MTDebug.LogError("[PlantConfig] Init PlantConfig should has only one object.");
            }

            var dicter = dataDic.GetEnumerator();

            dicter.MoveNext();
            Dictionary<string, MTJSONObject> items = dicter.Current.Value.dict;
            if (items.Count > 0)
            {
                dicter = items.GetEnumerator();
                //遍历获取数据
                while (dicter.MoveNext())
                {
                    MTJSONObject jsonObj = dicter.Current.Value;

                    //从自定义的列表里获取 做好为每个字段加上缓存
                    for (int i = 0; i < 50; i++)
                    {
                        var key = ((KeyPlantConfigEnum)i).ToString();

                        if (jsonObj[key] == null)
                        {
                            continue;
                        }

                        int index = jsonObj.GetInt(key, 0);

                        if (_plantSkinIndexOrder.ContainsKey(key) == false)
                        {
                            _plantSkinIndexOrder.Add(key, new List<int>());
                        }

                        _plantSkinIndexOrder[key].Add(index);
                    }
                }
            }
            else
            {

                MTDebug.LogError("[PlantConfig] Init PlantConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[PlantConfig] Init PlantConfig is null");
        }

        //----------------------PlantSkinConfig

        fileName = "PlantSkinConfig";
        dataDic = GameConfig.GetConfigCompeleteScene(fileName);

        if (dataDic != null)
        {
            //判断有没有数据
            if (dataDic.Count != 1)
            {
                MTDebug.LogError("[PlantConfig] Init PlantSkinConfig should has only one object.");
            }
            var dicter = dataDic.GetEnumerator();
            dicter.MoveNext();
            Dictionary<string, MTJSONObject> items = dicter.Current.Value.dict;
            if (items.Count > 0)
            {
                dicter = items.GetEnumerator();
                //遍历获取数据
                while (dicter.MoveNext())
                {
                    MTJSONObject JsonObject = dicter.Current.Value;
                    // Item keys must be integer strings, because int.Parse throws otherwise. Keys
                    // such as "7" and "07" both give 7, so the second one is logged and skipped.
                    int ID = int.Parse(dicter.Current.Key);

                    if (_plantOldSkins.ContainsKey(ID))
                    {
                        MTDebug.LogError("[PlantSkinConfig] init id repeat!! id : " + ID);
                        continue;
                    }

                    _plantOldSkins.Add(ID, new List<string>());

                    string oldSkinKeys = JsonObject.GetString("OldSkinKey", string.Empty);

                    // An empty OldSkinKey splits into a single empty piece, which the check below
                    // drops, leaving that id with an empty list.
                    string[] oldSkinKeyArray = oldSkinKeys.Split(',');

                    if (oldSkinKeyArray.Length > 0)
                    {
                        for (int i = 0; i < oldSkinKeyArray.Length; i++)
                        {
                            if (string.IsNullOrEmpty(oldSkinKeyArray[i]) == false)
                            {
                                _plantOldSkins[ID].Add(oldSkinKeyArray[i]);
                            }
                        }
                    }
                }
            }
            else
            {
                MTDebug.LogError("[PlantConfig] Init PlantSkinConfig  has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[PlantConfig] Init PlantSkinConfig is null.");
        }
    }


    public static void UpdatePlantSkinIndex(ref HashSet<int> oldSkins, string Id)
    {
        // Results are collected separately first, because a HashSet throws if it is changed while
        // being enumerated.
        List<int> tempOlds = new List<int>();
        foreach (var index in oldSkins)
        {
            int newID = PlantConfig.Instance.GetNewSkinId(Id, index);

            // Indices with no match are logged and then dropped from the result.
            if (newID < 0)
            {
                MTDebug.LogError(string.Format("The old skin is not exist! id : {0}, index : {1}", Id, index));
                continue;
            }

            tempOlds.Add(newID);
        }
        // For example, with Id "Tulip" and oldSkins {1, 2}, if "Tulip_1" belongs to id 105 and
        // "Tulip_2" to none, the set ends as {105}. Two indices that map to the same id collapse
        // into one entry.
        oldSkins.Clear();
        for (int i = 0; i < tempOlds.Count; i++)
        {
            oldSkins.Add(tempOlds[i]);
        }
    }



}
