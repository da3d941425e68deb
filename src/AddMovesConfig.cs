/*
 * Loads the AddMoves sheet into a list of AddMovesData rows and picks the row that applies to a
 * given activation count. Init must run before GetAddMovesData, which reads the list that Init
 * builds.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class AddMovesConfig
{
    private static AddMovesConfig _instance = null;
    /// <summary>
    /// Null until Init runs; each Init call replaces it with a new list.
    /// </summary>
    private List<AddMovesData> _data = null;

    private AddMovesConfig()
    {
    }

    public static AddMovesConfig Instance
    {
        get
        {
            if (null == _instance) {
                _instance = new AddMovesConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        string config_name = AddMovesEnumsFileEnum.AddMoves.ToString();
        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(config_name).dict;
        if (null != configs) {
            var eor = configs.GetEnumerator();
            eor.MoveNext();
            Dictionary<string, MTJSONObject> sheet = eor.Current.Value.dict;
            _data = new List<AddMovesData>();
            // Rows are added in the sheet's key enumeration order, not sorted by Id.
            foreach (string str in sheet.Keys) {
                _data.Add(new AddMovesData(sheet[str]));
            }
        } else {
            Debug.LogError("LocalMailsConfig::Init: Config is null.");
        }
    }

    //激活了几次，激活次数会线性递增
    public AddMovesData GetAddMovesData(int times)
    {
        // A count of zero or less is treated as 1 after logging.
        if (times <= 0) {
            times = 1;
            MTDebug.LogError("GetAddMovesData: step is nevegate!");
        }
        // Returns the row whose Id equals times, or else the row with the largest Id below it.
        // With Ids 1, 2 and 3, a count of 2 picks Id 2 and a count of 5 picks Id 3. The result is
        // null when every Id is above times.
        AddMovesData res = null;
        int pickedId = -1;
        foreach (AddMovesData data in _data) {
            int id = data.Id;
            //当等于次数匹配成功，直接返回
            if (id == times) {
                pickedId = id;
                res = data;
                break;
            } else if (id < times && id > pickedId) {
                //当表格中最后一次的次数，小于激活次数
                pickedId = id;
                res = data;
            }
        }
        return res;
    }
}

public class AddMovesData
{
    //对应表格id
    public int Id;
    //激活一次应花费钻石数量
    public int Cost;
    //激活一次应追加步数
    public int AddMove;
    //激活一次，获取奖励
    public SystemAwardItem[] AddBoosters;

    /// <summary>
    /// Id, Cost and AddMove default to 0 when absent. A missing AddBooster gives an empty array
    /// rather than null, and each booster is tagged with TrackGotSource.AddMoves.
    /// </summary>
    public AddMovesData(MTJSONObject jsonData)
    {
        Id = jsonData.GetInt("Id", 0);
        Cost = jsonData.GetInt("Cost", 0);
        AddMove = jsonData.GetInt("AddMove", 0);
        MTJSONObject jsonList = jsonData.Get("AddBooster");
        if (jsonList == null) {
            AddBoosters = new SystemAwardItem[0];
        } else {
            List<MTJSONObject> AddBooster = jsonList.list;
            AddBoosters = new SystemAwardItem[AddBooster.Count];
            for (int j = AddBooster.Count - 1; j >= 0; j--) {
                MTJSONObject value = AddBooster[j];
                AddBoosters[j] = new SystemAwardItem(value);
                AddBoosters[j].trackSource = TrackGotSource.AddMoves;
            }
        }
    }
}
