using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the balloon event: the cutscene paths of each map (BalloonActivityStaticConf), the award of
/// each rank at the end (BalloonActivityRankAwards), the rivals' groups (BalloonActivityNPCGroup, by group id)
/// and the player's groups that pick them (BalloonActivityPlayerGroup).
/// </summary>
public class BalloonActivityConfig
{
    /// <summary>The awards of the ranks up to rank (and below the row before).</summary>
    public class RankAward
    {
        public int rank;
        public List<SystemAwardItem> awards;
    }

    /// <summary>A row of BalloonActivityNPCGroup: its columns by key.</summary>
    public class NPCGroup
    {
        private readonly int[] _values = new int[Enum.GetValues(typeof(KeyBalloonActivityNPCGroupEnum)).Length];

        public int this[KeyBalloonActivityNPCGroupEnum key]
        {
            get { return _values[(int)key]; }
            set { _values[(int)key] = value; }
        }
    }

    /// <summary>A row of BalloonActivityPlayerGroup: from how many levels passed a day, and its rivals' groups.</summary>
    public class PlayerGroup
    {
        public int dailyPassCount;
        public List<string> npcGroups;
    }

    public BalloonStaticItem staticItem = new BalloonStaticItem();
    /// <summary>Rows of BalloonActivityRankAwards, by rank.</summary>
    public List<RankAward> rankAwards = new List<RankAward>();
    public Dictionary<string, NPCGroup> npcGroups = new Dictionary<string, NPCGroup>();
    /// <summary>Rows of BalloonActivityPlayerGroup, the most levels a day first.</summary>
    public List<PlayerGroup> playerGroups = new List<PlayerGroup>();

    public static BalloonActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new BalloonActivityConfig();
            }
            return _current;
        }
    }

    /// <summary>The award of a rank: the first row whose rank reaches it; null past the last row.</summary>
    public RankAward GetRankAward(int rank)
    {
        foreach (RankAward row in rankAwards)
        {
            if (rank >= 1 && rank <= row.rank)
            {
                return row;
            }
        }
        return null;
    }

    /// <summary>The rivals' groups of the player's group: the first row whose DailyPassCount the levels passed a day
    /// reach; none below the lowest row.</summary>
    public List<string> GetNPCGroups(int dailyPassCount)
    {
        foreach (PlayerGroup row in playerGroups)
        {
            if (dailyPassCount >= row.dailyPassCount)
            {
                return row.npcGroups;
            }
        }
        return new List<string>();
    }

    public NPCGroup GetNPCGroup(string id)
    {
        NPCGroup group;
        return id != null && npcGroups.TryGetValue(id, out group) ? group : null;
    }

    public void Init()
    {
        staticItem = new BalloonStaticItem();
        rankAwards.Clear();
        npcGroups.Clear();
        playerGroups.Clear();
        MTJSONObject groups = ConfigTableUtil.ReadRows("BalloonActivityNPCGroup", false);
        if (groups != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in groups.dict)
            {
                NPCGroup group = new NPCGroup();
                foreach (KeyBalloonActivityNPCGroupEnum key in Enum.GetValues(typeof(KeyBalloonActivityNPCGroupEnum)))
                {
                    group[key] = row.Value.GetInt(key.ToString(), 0);
                }
                npcGroups[row.Key] = group;
            }
        }
        MTJSONObject players = ConfigTableUtil.ReadRows("BalloonActivityPlayerGroup", false);
        if (players != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in players.dict)
            {
                PlayerGroup item = new PlayerGroup();
                item.dailyPassCount = row.Value.GetInt(KeyBalloonActivityPlayerGroupEnum.DailyPassCount.ToString(), 0);
                item.npcGroups = ConfigTableUtil.ReadStrings(row.Value, KeyBalloonActivityPlayerGroupEnum.NPCGroups.ToString(), true);
                playerGroups.Add(item);
            }
            playerGroups.Sort((a, b) => b.dailyPassCount.CompareTo(a.dailyPassCount));
        }
        MTJSONObject awards = ConfigTableUtil.ReadRows("BalloonActivityRankAwards", false);
        if (awards != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in awards.dict)
            {
                RankAward item = new RankAward();
                item.rank = row.Value.GetInt(KeyBalloonActivityRankAwardsEnum.rank.ToString(), 0);
                item.awards = SystemAwardList.Read(row.Value.Get(KeyBalloonActivityRankAwardsEnum.awards.ToString()));
                rankAwards.Add(item);
            }
            rankAwards.Sort((a, b) => a.rank.CompareTo(b.rank));
        }
        MTJSONObject table = ConfigTableUtil.ReadRows("BalloonActivityStaticConf", false);
        if (table == null)
        {
            return;
        }
        // Every row overwrites the item, so the last row read counts.
        foreach (KeyValuePair<string, MTJSONObject> row in table.dict)
        {
            MTJSONObject v = row.Value;
            staticItem = new BalloonStaticItem(
                v.GetString(KeyBalloonActivityStaticConfEnum.beginCutscenePath_House.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.beginCutscenePath_Island.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.beginCutscenePath_Downtown.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion2EndCutscenePath_House.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion2EndCutscenePath_Island.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion2EndCutscenePath_Downtown.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion0EndCutscenePath_House.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion0EndCutscenePath_Island.ToString(), string.Empty),
                v.GetString(KeyBalloonActivityStaticConfEnum.perion0EndCutscenePath_Downtown.ToString(), string.Empty));
        }
    }

    private static BalloonActivityConfig _current = null;
}
