using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the juicer event (JuicerActivityConfigEnumsFileEnum): the cutscene paths
/// (JuicerStaticConf), the rewards by orders completed (JuicerRewardConf, in table order), the
/// customers (JuicerNpcConf, by npcID), the juices (JuicerJuiceConf, by juiceID) and the global
/// values with the tutorial's orders (JuicerGlobalConf, one row). A colour is written by name or
/// by number.
/// </summary>
public class JuicerActivityConfig
{
    public class JuicerJuiceConf
    {
        public int juiceID;
        public string juiceName;
        /// <summary>Pieces of elementColor a juice of this kind takes.</summary>
        public int elementsRequired;
        public ElementColor elementColor;
    }

    /// <summary>Chance (weight) of an order of count juices.</summary>
    public struct JuiceCountWeight
    {
        public int count;
        public int weight;
    }

    public class JuicerNpcConf
    {
        public int npcID;
        public string npcName;
        public string npcPortrait;
        /// <summary>The juices the customer orders, first ones first.</summary>
        public List<int> juiceItems = new List<int>();
        /// <summary>Rewards of an order by its juice count: entry i for i+1 juices.</summary>
        public List<List<SystemAwardItem>> rewards = new List<List<SystemAwardItem>>();
        public List<JuiceCountWeight> weightJuiceCount = new List<JuiceCountWeight>();
        public int weightNpc;
        /// <summary>Extra rewards of the customer's special (timed) order.</summary>
        public List<SystemAwardItem> specialRewards = new List<SystemAwardItem>();
        /// <summary>Seconds a special order lasts.</summary>
        public int specialTime;
    }

    public class JuicerRewardConf
    {
        /// <summary>Orders completed that the rewards need.</summary>
        public int juiceCount;
        public List<SystemAwardItem> rewards = new List<SystemAwardItem>();
    }

    /// <summary>A scripted order of the tutorial.</summary>
    public class NewGuideOrderData
    {
        public int npcId;
        public List<ElementColor> juices = new List<ElementColor>();
        public bool isSpecial;
        public List<SystemAwardItem> specialRewards = new List<SystemAwardItem>();
    }

    public class JuicerGlobalConf
    {
        /// <summary>Orders after which the same customer may come again.</summary>
        public int cooldownNormal;
        /// <summary>Orders after a special order before the next may come.</summary>
        public int cooldownSpecial;
        public float probabilitySpecial;
        public float factorSpecial;
        public int maxOrdersCount = 1;
        /// <summary>Pieces the tutorial gives to start with.</summary>
        public Dictionary<ElementColor, int> newGuideElements = new Dictionary<ElementColor, int>();
        public List<NewGuideOrderData> newGuideOrders = new List<NewGuideOrderData>();
    }

    public JuicerCutsceneConfig cutsceneConfig;
    public List<JuicerRewardConf> juiceRewards = new List<JuicerRewardConf>();
    public Dictionary<int, JuicerNpcConf> juiceNpcs = new Dictionary<int, JuicerNpcConf>();
    public Dictionary<int, JuicerJuiceConf> juiceItems = new Dictionary<int, JuicerJuiceConf>();
    public JuicerGlobalConf globalConfig = new JuicerGlobalConf();

    public static JuicerActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new JuicerActivityConfig();
            }
            return _current;
        }
    }

    public void Init()
    {
        cutsceneConfig = new JuicerCutsceneConfig();
        foreach (MTJSONObject row in Rows(JuicerActivityConfigEnumsFileEnum.JuicerStaticConf))
        {
            cutsceneConfig = new JuicerCutsceneConfig(
                row.GetString(KeyJuicerStaticConfEnum.beginCutscenePath_House.ToString(), string.Empty),
                row.GetString(KeyJuicerStaticConfEnum.beginCutscenePath_Island.ToString(), string.Empty),
                row.GetString(KeyJuicerStaticConfEnum.beginCutscenePath_Downtown.ToString(), string.Empty),
                row.GetString(KeyJuicerStaticConfEnum.endCutscenePath_House.ToString(), string.Empty),
                row.GetString(KeyJuicerStaticConfEnum.endCutscenePath_Island.ToString(), string.Empty),
                row.GetString(KeyJuicerStaticConfEnum.endCutscenePath_Downtown.ToString(), string.Empty));
        }

        juiceRewards.Clear();
        foreach (MTJSONObject row in Rows(JuicerActivityConfigEnumsFileEnum.JuicerRewardConf))
        {
            JuicerRewardConf conf = new JuicerRewardConf();
            conf.juiceCount = row.GetInt(KeyJuicerRewardConfEnum.juiceCount.ToString(), 0);
            conf.rewards = Awards(row.Get(KeyJuicerRewardConfEnum.rewards.ToString()));
            juiceRewards.Add(conf);
        }

        juiceItems.Clear();
        foreach (MTJSONObject row in Rows(JuicerActivityConfigEnumsFileEnum.JuicerJuiceConf))
        {
            JuicerJuiceConf conf = new JuicerJuiceConf();
            conf.juiceID = row.GetInt(KeyJuicerJuiceConfEnum.juiceID.ToString(), 0);
            conf.juiceName = row.GetString(KeyJuicerJuiceConfEnum.juiceName.ToString(), string.Empty);
            conf.elementsRequired = row.GetInt(KeyJuicerJuiceConfEnum.elementsRequired.ToString(), 1);
            conf.elementColor = ReadColor(row.Get(KeyJuicerJuiceConfEnum.elementColor.ToString()));
            juiceItems[conf.juiceID] = conf;
        }

        juiceNpcs.Clear();
        foreach (MTJSONObject row in Rows(JuicerActivityConfigEnumsFileEnum.JuicerNpcConf))
        {
            JuicerNpcConf conf = new JuicerNpcConf();
            conf.npcID = row.GetInt(KeyJuicerNpcConfEnum.npcID.ToString(), 0);
            conf.npcName = row.GetString(KeyJuicerNpcConfEnum.npcName.ToString(), string.Empty);
            conf.npcPortrait = row.GetString(KeyJuicerNpcConfEnum.npcPortrait.ToString(), string.Empty);
            foreach (MTJSONObject juice in List(row.Get(KeyJuicerNpcConfEnum.juice.ToString())))
            {
                conf.juiceItems.Add(juice.i);
            }
            foreach (MTJSONObject rewards in List(row.Get(KeyJuicerNpcConfEnum.rewards.ToString())))
            {
                conf.rewards.Add(Awards(rewards));
            }
            List<MTJSONObject> weights = List(row.Get(KeyJuicerNpcConfEnum.weightJuiceCount.ToString()));
            for (int i = 0; i < weights.Count; i++)
            {
                JuiceCountWeight weight = new JuiceCountWeight();
                weight.count = i + 1;
                weight.weight = weights[i].i;
                conf.weightJuiceCount.Add(weight);
            }
            conf.weightNpc = row.GetInt(KeyJuicerNpcConfEnum.weightNpc.ToString(), 0);
            conf.specialRewards = Awards(row.Get(KeyJuicerNpcConfEnum.specialReward.ToString()));
            conf.specialTime = row.GetInt(KeyJuicerNpcConfEnum.specialTime.ToString(), 0);
            juiceNpcs[conf.npcID] = conf;
        }

        globalConfig = new JuicerGlobalConf();
        foreach (MTJSONObject row in Rows(JuicerActivityConfigEnumsFileEnum.JuicerGlobalConf))
        {
            globalConfig.cooldownNormal = row.GetInt(KeyJuicerGlobalConfEnum.cooldownNormal.ToString(), 0);
            globalConfig.cooldownSpecial = row.GetInt(KeyJuicerGlobalConfEnum.cooldownSpecial.ToString(), 0);
            globalConfig.probabilitySpecial = (float)row.GetDouble(KeyJuicerGlobalConfEnum.probabilitySpecial.ToString(), 0);
            globalConfig.factorSpecial = (float)row.GetDouble(KeyJuicerGlobalConfEnum.factorSpecial.ToString(), 0);
            globalConfig.maxOrdersCount = Math.Max(1, row.GetInt(KeyJuicerGlobalConfEnum.maxOrdersCount.ToString(), 1));
            ReadNewGuideElements(row.Get(KeyJuicerGlobalConfEnum.newGuideElements.ToString()));
            foreach (MTJSONObject order in List(row.Get(KeyJuicerGlobalConfEnum.newGuideOrders.ToString())))
            {
                NewGuideOrderData data = new NewGuideOrderData();
                data.npcId = order.GetInt("npcId", 0);
                foreach (MTJSONObject color in List(order.Get("juices")))
                {
                    data.juices.Add(ReadColor(color));
                }
                data.isSpecial = order.GetBool("isSpecial");
                data.specialRewards = Awards(order.Get("specialRewards"));
                globalConfig.newGuideOrders.Add(data);
            }
        }
    }

    public ElementColor GetElementColorByJuiceID(int juiceID)
    {
        JuicerJuiceConf conf;
        return juiceItems.TryGetValue(juiceID, out conf) ? conf.elementColor : ElementColor.None;
    }

    /// <summary>The first juice of the colour; null when none is.</summary>
    public JuicerJuiceConf GetJuiceConfByElementColor(ElementColor color)
    {
        foreach (KeyValuePair<int, JuicerJuiceConf> item in juiceItems)
        {
            if (item.Value.elementColor == color)
            {
                return item.Value;
            }
        }
        return null;
    }

    public JuicerNpcConf GetNpcConfByNpcID(int npcID)
    {
        JuicerNpcConf conf;
        return juiceNpcs.TryGetValue(npcID, out conf) ? conf : null;
    }

    /// <summary>The rewards of the customer's order of juiceCount juices; empty when none.</summary>
    public List<SystemAwardItem> GetNpcJuiceReward(int npcID, int juiceCount)
    {
        JuicerNpcConf conf = GetNpcConfByNpcID(npcID);
        if (conf == null || juiceCount <= 0 || conf.rewards.Count == 0)
        {
            return new List<SystemAwardItem>();
        }
        return conf.rewards[Math.Min(juiceCount, conf.rewards.Count) - 1];
    }

    /// <summary>The rewards of the index-th milestone of orders completed.</summary>
    public List<SystemAwardItem> GetJuiceCountReward(int index)
    {
        if (index < 0 || index >= juiceRewards.Count)
        {
            return new List<SystemAwardItem>();
        }
        return juiceRewards[index].rewards;
    }

    /// <summary>Starting pieces by colour name, or a list of counts for red, yellow and green.</summary>
    private void ReadNewGuideElements(MTJSONObject json)
    {
        if (json == null)
        {
            return;
        }
        if (json.isDict)
        {
            foreach (KeyValuePair<string, MTJSONObject> item in json.dict)
            {
                ElementColor color;
                if (Enum.TryParse(item.Key, out color))
                {
                    globalConfig.newGuideElements[color] = item.Value.i;
                }
            }
        }
        else if (json.isList)
        {
            ElementColor[] colors = { ElementColor.Red, ElementColor.Yellow, ElementColor.Green };
            for (int i = 0; i < json.list.Count && i < colors.Length; i++)
            {
                globalConfig.newGuideElements[colors[i]] = json.list[i].i;
            }
        }
    }

    /// <summary>The juicer's awards: the gift view that shows them tells its close to the juicer (their source names
    /// RewardBoxSourceType.JuicerEvent).</summary>
    private static List<SystemAwardItem> Awards(MTJSONObject json)
    {
        List<SystemAwardItem> awards = SystemAwardList.Read(json);
        foreach (SystemAwardItem award in awards)
        {
            award.trackSource = TrackGotSource.JuicerEvent;
        }
        return awards;
    }

    private static ElementColor ReadColor(MTJSONObject json)
    {
        if (json == null || json.isNull)
        {
            return ElementColor.None;
        }
        ElementColor color;
        if (json.s != null && Enum.TryParse(json.s, out color))
        {
            return color;
        }
        return (ElementColor)json.i;
    }

    private static List<MTJSONObject> List(MTJSONObject json)
    {
        if (json == null || json.isNull)
        {
            return new List<MTJSONObject>();
        }
        if (json.isList)
        {
            return json.list;
        }
        return new List<MTJSONObject> { json };
    }

    private static List<MTJSONObject> Rows(JuicerActivityConfigEnumsFileEnum table)
    {
        List<MTJSONObject> rows = new List<MTJSONObject>();
        MTJSONObject json = ConfigTableUtil.ReadRows(table.ToString(), false);
        if (json != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in json.dict)
            {
                rows.Add(row.Value);
            }
        }
        return rows;
    }

    private static JuicerActivityConfig _current = null;
}
