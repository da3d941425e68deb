/*
 * Holds the board activity's tables from GameConfig: common numbers, the grid layout, weighted
 * random-cell results, per-cell-type roll weights, roll policies and cutscenes. It is a lazily
 * created singleton reached through Current. Init must be called before the lookups, since every
 * table except _rollRandomWeights stays null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class BoardGameActivityConfig
{
    // common
    public int Version { get; private set; }
    public int DailyLevelRollMax { get; private set; }
    public int PerRollAddPool { get; private set; }
    public int ReactiveGroupGridAddPool { get; private set; }

    // grid
    BoardGameActivityGridConfig[] _gridConf;
    public int GridCount { get; private set; }
    /// <summary>
    /// A quarter of GridCount by integer division: 20 cells give 5, and 22 give 5 too.
    /// </summary>
    public int GridSideCount { get { return GridCount / 4; } }
    
    // random
    int[] _randomGridWeight;
    BoardGameActivityRandomGridConfig[] _randomGridConf;
    Dictionary<string, BoardGameActivityRandomGridConfig> _randomGridConfDic;

    // rall policy
    Dictionary<string, int> _rollRandomWeights = new Dictionary<string, int>();
    Dictionary<string, List<BoardGameActivityForceConfig>> _policyConfig;

    // cutscene
    BoardGameActivityCutsceneConfig[] _cutsceneConf;
    
    // Jack Coin Anim Level
    int[] _jackCoinAnimLevel;
    
    /// <summary>
    /// Among entries matching type and map whose task is active for the user, returns the highest
    /// Order. Strict &lt; keeps the first of equal orders and skips orders below 0; e.g. matching
    /// orders 2 and 5 return the order-5 cutscene. No match or no table gives an empty string.
    /// </summary>
    public string GetCutscene(int type, MapType map, UserModel user)
    {
        if (_cutsceneConf == null)
        {
            return string.Empty;
        }
        string cutscene = string.Empty;
        int order = -1;
        foreach (var config in _cutsceneConf)
        {
            if (order < config.Order && config.Type == type && config.Map == map && user.IsActive(config.Task))
            {
                cutscene = config.Cutscene;
                order = config.Order;
            }
        }
        if (cutscene.Length > 0)
        {
            return cutscene;
        }
        return string.Empty;
    }
    
    /// <summary>
    /// Picks uniformly among policy names other than lastPolicy, so one policy is not chosen twice
    /// in a row; if the only policy equals lastPolicy it logs and returns empty.
    /// </summary>
    public string InitPolicy(string lastPolicy)
    {
        List<string> resList = new List<string>();
        foreach (var kvp in _policyConfig)
        {
            if (kvp.Key != lastPolicy)
            {
                resList.Add(kvp.Key);
            }
        }
        if (resList.Count == 0)
        {
            MTDebug.LogError("[BoardGameActivityConfig]InitPolicy: resList.Count == 0; lastPolicy = " + lastPolicy + ", _rollPolicy.Count = " + _policyConfig.Count);
            return string.Empty;
        }
        return resList[UnityEngine.Random.Range(0, resList.Count)];
    }

    /// <summary>
    /// rollCount is 1-based: roll 1 reads the list's first entry. Past the end of the list, or for
    /// an unknown policy, the result is null.
    /// </summary>
    public BoardGameActivityForceConfig GetForceConfigPolicy(string policy, int rollCount)
    {
        BoardGameActivityForceConfig res = null;
        if (_policyConfig.ContainsKey(policy))
        {
            List<BoardGameActivityForceConfig> cList = _policyConfig[policy];
            if (cList != null && rollCount - 1 < cList.Count)
            {
                res = cList[rollCount - 1];
            }
        }
        return res;
    }
    
    /// <summary>
    /// Keys use the "type_subType" form built in Init; an unknown key logs and weighs 0.
    /// </summary>
    public int GetRandomRoolWeight(string cellType)
    {
        if (_rollRandomWeights.ContainsKey(cellType))
        {
            return _rollRandomWeights[cellType];
        }
        MTDebug.LogError("[BoardGameActivityConfig]: GetRandomRoolWeight not found key! key = " + cellType);
        return 0;
    }

    /// <summary>
    /// Only results with Cutscene above 0 qualify, and the read default of -1 excludes rows without
    /// one. Each call builds and shuffles a new list.
    /// </summary>
    public List<BoardGameActivityRandomGridConfig> GetRandomCutsceneRandomGridConfigList()
    {
        List<BoardGameActivityRandomGridConfig> res = new List<BoardGameActivityRandomGridConfig>();
        foreach (var randomGrid in _randomGridConf)
        {
            if (randomGrid.Cutscene > 0)
            {
                res.Add(randomGrid);
            }
        }
        
        res.RandomShuffle();

        return res;
    }
    
	/// <summary>
	/// _randomGridWeight and _randomGridConf are filled at the same index in Init, so the weighted
	/// index selects the matching config; an index outside the array is logged and replaced by 0.
	/// </summary>
	public BoardGameActivityRandomGridConfig GetRandomGridResult()
    {
        int weightIndex = MathUtil.RandomByWeight(_randomGridWeight);

        if (weightIndex < 0 || weightIndex > _randomGridConf.Length - 1)
        {
            MTDebug.LogError("[BoardGameActivityConfig]: GetRandomGridResult index = " + weightIndex + ", _randomGridConf = " + _randomGridConf.Length + ", _randomGridWeight = " + _randomGridWeight.Length);
            weightIndex = 0;
        }

        return _randomGridConf[weightIndex];
    }

    /// <summary>
    /// Looks up by random-grid table key: null or empty returns null silently, while an unknown id
    /// logs and returns null.
    /// </summary>
    public BoardGameActivityRandomGridConfig GetRandomGridResult(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        if (_randomGridConfDic.ContainsKey(id))
        {
            return _randomGridConfDic[id];
        }
        MTDebug.LogError("[BoardGameActivityConfig]: GetRandomGridResult id = " + id);
        return null;
    }

    /// <summary>
    /// Reads by array position, which is the grid table's enumeration order, not by the parsed key
    /// kept in each config's Index.
    /// </summary>
    public BoardGameActivityGridConfig GetGridConfig(int index)
    {
        return _gridConf[index];
    }
    
    /// <summary>
    /// The level is one more than the index of the first threshold above jackCoinNum. E.g.
    /// thresholds 10 and 50 give 1 for 5, 2 for 10 and 3 for 60; an empty array gives 1.
    /// </summary>
    public int GetJackCoinSpineLevel(int jackCoinNum)
    {
        for (int i = 0; i < _jackCoinAnimLevel.Length; i++)
        {
            if (jackCoinNum < _jackCoinAnimLevel[i])
            {
                return i + 1;
            }
        }
        return _jackCoinAnimLevel.Length + 1;
    }
    
    private static BoardGameActivityConfig _instance;
    public static BoardGameActivityConfig Current
    {
        get
        {
            // The fresh instance holds no data until Init runs.
            if (_instance == null)
            {
                _instance = new BoardGameActivityConfig();
            }
            return _instance;
        }
    }
    
    public void Init()
    {
        var commonConf = GameConfig.Instance.GetConfigDic(BoardGameActivityConfEnumsFileEnum.BoardGameActivityCommon.ToString());
        if (commonConf != null)
        {
            Version = commonConf["Version"].GetInt("val", 0);
            DailyLevelRollMax = commonConf["DailyLevelRollMax"].GetInt("val", 0);
            PerRollAddPool = commonConf["PerRollAddPool"].GetInt("val", 0);
            ReactiveGroupGridAddPool = commonConf["ReactiveGroupGridAddPool"].GetInt("val", 0);
            
            var _jackCoinAnimLevelJson = commonConf["JackCoinAnimLevel"]["val"].list;
            _jackCoinAnimLevel = new int[_jackCoinAnimLevelJson.Count];
            for (int i = 0; i < _jackCoinAnimLevelJson.Count; i++)
            {
                _jackCoinAnimLevel[i] = _jackCoinAnimLevelJson[i].i;
            }
        }
        
        var gridConf = GameConfig.Instance.GetConfigDic(BoardGameActivityConfEnumsFileEnum.BoardGameActivityGrid.ToString());
        if (gridConf != null)
        {
            _gridConf = new BoardGameActivityGridConfig[gridConf.Count];
            int index = 0;
            foreach (var kvp in gridConf)
            {
                // Each grid key is parsed as an int, so a non-numeric key makes int.Parse throw.
                _gridConf[index] = new BoardGameActivityGridConfig(int.Parse(kvp.Key), kvp.Value);
                index++;
            }
            GridCount = gridConf.Count;
        }

        var randomGridConf = GameConfig.Instance.GetConfigDic(BoardGameActivityConfEnumsFileEnum.BoardGameActivityRandomGrid.ToString());
        if (randomGridConf != null)
        {
            _randomGridWeight = new int[randomGridConf.Count];
            _randomGridConf = new BoardGameActivityRandomGridConfig[randomGridConf.Count];
            _randomGridConfDic = new Dictionary<string, BoardGameActivityRandomGridConfig>(randomGridConf.Count);
            int index = 0;
            foreach (var kvp in randomGridConf)
            {
                // Weight, config and dictionary entry share one index, keeping the three aligned.
                _randomGridWeight[index] = kvp.Value.GetInt("weight", 0);
                _randomGridConf[index] = new BoardGameActivityRandomGridConfig(kvp.Value);
                _randomGridConfDic.Add(kvp.Key, _randomGridConf[index]);
                index++;
            }
        }

        var rollRandomWeightConf = GameConfig.Instance.GetConfigDic(BoardGameActivityConfEnumsFileEnum.BoardGameActivityRollRandom.ToString());
        if (rollRandomWeightConf != null)
        {
            foreach (var kvp in rollRandomWeightConf)
            {
                // Missing fields read as 0, giving the same form that the cells' CellType
                // overrides return. A repeated key is logged and the first weight is kept.
                string key = string.Format("{0}_{1}", kvp.Value.GetInt("type", 0), kvp.Value.GetInt("subType", 0));
                int weight = kvp.Value.GetInt("weight", 0);
                if (_rollRandomWeights.ContainsKey(key))
                {
                    MTDebug.LogError("[BoardGameActivityConfig]: _rollRandomWeights same Key. key = " + key);
                    continue;
                }
                _rollRandomWeights.Add(key, weight);
            }

            // The policy and cutscene tables load only inside this block, so without a roll-random
            // table they stay null.
            var rollPolicy = GameConfig.Instance.GetConfigDic(BoardGameActivityConfEnumsFileEnum.BoardGameActivityRollPolicy.ToString());
            if (rollPolicy != null)
            {
                _policyConfig = new Dictionary<string, List<BoardGameActivityForceConfig>>();
                foreach (var kvp in rollPolicy)
                {
                    var resJs = kvp.Value.Get("res").list;
                    var randomJs = kvp.Value.Get("random").list;
                    // res and random are parallel lists; a length mismatch is only logged, and the
                    // loop follows res's count.
                    if (resJs.Count != randomJs.Count)
                    {
                        MTDebug.LogError("[BoardGameActivityConfig]: resJs.Count = " + resJs.Count + ", randomJs.Count = " + randomJs.Count);
                    }
                    List<BoardGameActivityForceConfig> val = new List<BoardGameActivityForceConfig>(resJs.Count);
                    for (int i = 0; i < resJs.Count; i++)
                    {
                        val.Add(new BoardGameActivityForceConfig(resJs[i].i, randomJs[i].s));
                    }
                    _policyConfig.Add(kvp.Key, val);
                }
            }

            var cutsceneConf = GameConfig.Instance.GetConfigDic(BoardGameActivityConfEnumsFileEnum.BoardGameActivityCutscene.ToString());
            if (cutsceneConf != null)
            {
                _cutsceneConf = new BoardGameActivityCutsceneConfig[cutsceneConf.Count];
                int index = 0;
                foreach (var kvp in cutsceneConf)
                {
                    // The table key becomes the cutscene name.
                    _cutsceneConf[index++] = new BoardGameActivityCutsceneConfig(kvp.Key, kvp.Value);
                }
            }
        }
    }
}
