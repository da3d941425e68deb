using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the balloon event: the cutscene paths of each map (BalloonActivityStaticConf) and the award of
/// each rank at the end (BalloonActivityRankAwards).
/// </summary>
public class BalloonActivityConfig
{
    /// <summary>The awards of the ranks up to rank (and below the row before).</summary>
    public class RankAward
    {
        public int rank;
        public List<SystemAwardItem> awards;
    }

    public BalloonStaticItem staticItem = new BalloonStaticItem();
    /// <summary>Rows of BalloonActivityRankAwards, by rank.</summary>
    public List<RankAward> rankAwards = new List<RankAward>();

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

    public void Init()
    {
        staticItem = new BalloonStaticItem();
        rankAwards.Clear();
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
