/*
 * Holds a player's saved board-game activity state: position, stage, rolled value, pending reward
 * and random-grid config, per-grid visit counts, a queue of pending rolls with per-source usage
 * counts, and a list of cutscene configs. AddRoll queues a roll and raises ADD_ROLL, and UseRoll
 * takes the front of the queue and counts it by source. SerializeToJson writes all of this unless
 * the activity is closed with its closing cutscene triggered. DeserializeFromJson restores it only
 * when the saved version matches the current config version; otherwise Reset clears it.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class BoardGameActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// Raised after every AddRoll with no payload so listeners can refresh.
    /// </summary>
    public static string ADD_ROLL = "BoardGameActivityUserModel_ADD_ROLL";

    //各个位置走到的次数
    private Dictionary<int, int> _gridArrivedCount = new Dictionary<int, int>();

    //剧情
    public List<BoardGameActivityRandomGridConfig> _cutsceneRandomGridConfigList = new List<BoardGameActivityRandomGridConfig>();

    //使用料子
    private List<BoardGameActivityRollSource> _leftRolls = new List<BoardGameActivityRollSource>();
    //使用各种骰子数
    private Dictionary<BoardGameActivityRollSource, int> _roolCounts = new Dictionary<BoardGameActivityRollSource, int>();

    public int Version { get; private set; }         
    public bool InitAward { get; set; }
    public string Policy { get; set; }

    public int JackCoin { get; set; }                //大怪兽的金币
    public int CurrIndex { get; set; }               //当前位置
    public BoardGameActivtyStep Step { get; set; }   //阶段
    public int RoolNum { get; set; }                 //当前摇出的点数  
    public BoardGameActivityRandomGridConfig RandomGridConfig { get; set; }
    public SystemAwardItem AwardItem { get; set; }

    public long LastDailyLoginAwardTime { get; set; }
    public int DailyPassLevelCount { get; set; }
    public bool PassLevelMaxNotice { get; set; } 

    /// <summary>
    /// A grid that was never reached returns 0 instead of failing the lookup.
    /// </summary>
    public int GetGridArrivedCount(int index)
    {
        if (_gridArrivedCount.ContainsKey(index))
        {
            return _gridArrivedCount[index];
        }
        return 0;
    }

    public void AddGridArrivedCount(int index)
    {
        if (_gridArrivedCount.ContainsKey(index))
        {
            _gridArrivedCount[index] += 1;
        }
        else
        {
            _gridArrivedCount.Add(index, 1);
        }
    }

    /// <summary>
    /// "Rerool" rolls jump to the front of the queue so UseRoll hands them out next, while other
    /// sources go to the back; for example, the queue [DailyLogin] followed by AddRoll(Rerool)
    /// becomes [Rerool, DailyLogin].
    /// </summary>
    public void AddRoll(BoardGameActivityRollSource source)
    {
        if (source == BoardGameActivityRollSource.Rerool)
        {
            _leftRolls.Insert(0, source);
        }
        else
        {
            _leftRolls.Add(source);
        }
        
        EventManager.ExecuteEvent(ADD_ROLL);
    }

    public bool HasRoll
    {
        get {
            return _leftRolls.Count > 0;
        }
    }

    /// <summary>
    /// On an empty queue it returns None and changes nothing; otherwise it removes the front entry
    /// and increments that source's usage count.
    /// </summary>
    public BoardGameActivityRollSource UseRoll()
    {
        BoardGameActivityRollSource source = BoardGameActivityRollSource.None;
        if (_leftRolls.Count > 0)
        {
            source = _leftRolls[0];
            _leftRolls.RemoveAt(0);
            if (_roolCounts.ContainsKey(source))
            {
                _roolCounts[source] = _roolCounts[source] + 1;
            }
            else
            {
                _roolCounts[source] = 1;
            }
        }
        return source;
    }

    /// <summary>
    /// With no arguments or null, it sums usage over all sources; otherwise it sums only the listed
    /// ones and counts a repeated source each time, so counts {DailyLogin:2, PassLevel:1} with
    /// arguments (DailyLogin, DailyLogin) give 4.
    /// </summary>
    public int GetRollCount(params BoardGameActivityRollSource[] sources)
    {
        int rollCount = 0;

        if (sources == null || sources.Length == 0)
        {
            foreach (KeyValuePair<BoardGameActivityRollSource, int> kvp in _roolCounts)
            {
                rollCount += kvp.Value;
            }
        }
        else
        {
            foreach (BoardGameActivityRollSource s in sources)
            {
                if (_roolCounts.ContainsKey(s))
                {
                    rollCount += _roolCounts[s];
                }
            }
        }
        
        return rollCount;
    }

    public int GetActiveRollCount()
    {
        // Counts only rolls used from daily login and from passing levels; every other source is
        // excluded.
        return GetRollCount(BoardGameActivityRollSource.DailyLogin, BoardGameActivityRollSource.PassLevel);
    }

    /// <summary>
    /// The list is refilled from the activity config whenever it is empty. A non-null forceConfig
    /// is returned unchanged after every entry sharing its Cutscene is dropped, so that cutscene is
    /// not drawn again. Otherwise the last entry is popped, or null comes back when the list is
    /// still empty after the refill.
    /// </summary>
    public BoardGameActivityRandomGridConfig GetCutsceneRandomGridConfig(BoardGameActivityRandomGridConfig forceConfig)
    {
        if (_cutsceneRandomGridConfigList.Count == 0)
        {
            _cutsceneRandomGridConfigList = BoardGameActivityConfig.Current.GetRandomCutsceneRandomGridConfigList();
        }

        if (forceConfig != null)
        {
            // Walking backwards keeps the remaining indices valid while entries are removed.
            for (int i = _cutsceneRandomGridConfigList.Count - 1; i > -1; i -- )
            {
                if (_cutsceneRandomGridConfigList[i].Cutscene == forceConfig.Cutscene)
                {
                    _cutsceneRandomGridConfigList.RemoveAt(i);
                }
            }
            return forceConfig;
        }
        
        BoardGameActivityRandomGridConfig config = null;
        if (_cutsceneRandomGridConfigList.Count > 0)
        {
            config = _cutsceneRandomGridConfigList[_cutsceneRandomGridConfigList.Count - 1];
            _cutsceneRandomGridConfigList.RemoveAt(_cutsceneRandomGridConfigList.Count - 1);
        }
        return config;
    }

    public override void Reset()
    {
        base.Reset();
        // Stamping the current config version makes a later DeserializeFromJson of this state
        // accept it.
        Version = BoardGameActivityConfig.Current.Version;
        InitAward = false;
        Policy = string.Empty;
        JackCoin = 0;
        Step = BoardGameActivtyStep.None;
        CurrIndex = 0;
        RoolNum = 0;

        LastDailyLoginAwardTime = 0;
        DailyPassLevelCount = 0;
        PassLevelMaxNotice = false;

        AwardItem = null;
        RandomGridConfig = null;

        _gridArrivedCount.Clear();
        _cutsceneRandomGridConfigList.Clear();
        _leftRolls.Clear();
        _roolCounts.Clear();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once closed with the closing cutscene triggered, the base is asked to clear and only
        // version and policy follow.
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        json.Add("version", Version);
        json.Add("policy", Policy);

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("initAward", InitAward);
            json.Add("currIndex", CurrIndex);
            json.Add("jackCoin", JackCoin);
            json.Add("step", (int)Step);
            json.Add("roolNum", RoolNum);
            json.Add("lastDailyLoginAwardTime", LastDailyLoginAwardTime);
            json.Add("dailyPassLevelCount", DailyPassLevelCount);
            json.Add("passLevelMaxNotice", PassLevelMaxNotice);
            if (AwardItem != null)
            {
                json.Add("awardItem", AwardItem.SerializeToJson());
            }
            if (RandomGridConfig != null)
            {
                json.Add("randomGridConfig", RandomGridConfig.SerializeToJson());
            }

            // Dictionary keys are written as text: grid indices as numbers, and roll sources as
            // enum names that DeserializeFromJson parses back.
            MTJSONObject dict = MTJSONObject.CreateDict();
            foreach (var kvp in _gridArrivedCount)
            {
                dict.Add(kvp.Key.ToString(), kvp.Value);
            }
            json.Add("gridArrivedCount", dict);

            dict = MTJSONObject.CreateDict();
            foreach (var kvp in _roolCounts)
            {
                dict.Add(kvp.Key.ToString(), kvp.Value);
            }
            json.Add("roolCounts", dict);

            MTJSONObject array = MTJSONObject.CreateList();
            foreach (BoardGameActivityRollSource s in _leftRolls)
            {
                array.Add(s.ToString());
            }
            // The queue is written front to back, so reading it back in order keeps Rerool entries
            // first.
            json.Add("leftRolls", array);

            array = MTJSONObject.CreateList();
            foreach (BoardGameActivityRandomGridConfig config in _cutsceneRandomGridConfigList)
            {
                array.Add(config.SerializeToJson());
            }
            json.Add("cutsceneRandomGridConfigList", array);
        }
        
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        
        if (data != null)
        {
            Version = data.GetInt("version", 0);
        }

        // Missing data or a different config version falls through to Reset, which also runs
        // base.Reset and so clears the base fields that were just read.
        if (data != null && Version == BoardGameActivityConfig.Current.Version)
        {
            InitAward = data.GetBool("initAward", false);
            Policy = data.GetString("policy", string.Empty);
            CurrIndex = data.GetInt("currIndex", 0);
            JackCoin = data.GetInt("jackCoin", 0);
            RoolNum = data.GetInt("roolNum", 0);
            LastDailyLoginAwardTime = data.GetInt("lastDailyLoginAwardTime", 0);
            DailyPassLevelCount = data.GetInt("dailyPassLevelCount", 0);
            PassLevelMaxNotice = data.GetBool("passLevelMaxNotice", false);

            // Step is restored only when its key exists; a missing key falls back to None.
            MTJSONObject step = data.Get("step");
            if (step != null)
            {
                Step = (BoardGameActivtyStep)data.GetInt("step", 0);
            }
            else
            {
                Step = BoardGameActivtyStep.None;
            }

            MTJSONObject json = data.Get("awardItem");
            if (json != null)
            {
                AwardItem = new SystemAwardItem(json);
            }
            else
            {
                AwardItem = null;
            }

            json = data.Get("randomGridConfig");
            if (json != null)
            {
                RandomGridConfig = new BoardGameActivityRandomGridConfig(json);
            }
            else
            {
                RandomGridConfig = null;
            }

            _gridArrivedCount.Clear();
            MTJSONObject dict = data.Get("gridArrivedCount");
            if (dict != null)
            {
                foreach(KeyValuePair<string, MTJSONObject> kvp in dict.dict) {
                    // int.Parse and Enum.Parse require keys in exactly the form SerializeToJson
                    // writes; any other key throws.
                    _gridArrivedCount.Add(int.Parse(kvp.Key), kvp.Value.i);
                }
            }

            _roolCounts.Clear();
            dict = data.Get("roolCounts");
            if (dict != null)
            {
                foreach(KeyValuePair<string, MTJSONObject> kvp in dict.dict) {
                    _roolCounts.Add((BoardGameActivityRollSource)System.Enum.Parse(typeof(BoardGameActivityRollSource), kvp.Key), kvp.Value.i); 
                }
            }

            _leftRolls.Clear();
            MTJSONObject array = data.Get("leftRolls");
            if (array != null)
            {
                foreach(MTJSONObject m in array.list) {
                    _leftRolls.Add((BoardGameActivityRollSource)System.Enum.Parse(typeof(BoardGameActivityRollSource), m.s));
                }
            }

            array = data.Get("cutsceneRandomGridConfigList");
            if (array != null)
            {
                foreach(MTJSONObject m in array.list) {
                    _cutsceneRandomGridConfigList.Add(new BoardGameActivityRandomGridConfig(m));
                }
            }
        }
        else
        {
            Reset();
        }
    }
}
