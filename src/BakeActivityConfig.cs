using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Tables of the baking event: the cake groups and the pieces a cake of each takes
/// (BakeActivityCakeGroup), the chance of each group by player level (BakeActivityCakeGroupWeight,
/// "weights" in group order, the row of the highest "level" reached counts), and the awards of a
/// baked cake by group (BakeActivityAwards).
/// </summary>
public class BakeActivityConfig
{
    private struct CakeGroupItem
    {
        public int group;
        public int cakeCount;
    }

    private struct WeightItem
    {
        public int level;
        public int[] weights;
    }

    private readonly List<CakeGroupItem> _cakeGroups = new List<CakeGroupItem>();
    private readonly List<WeightItem> _weights = new List<WeightItem>();
    private readonly Dictionary<int, List<SystemAwardItem>> _awards = new Dictionary<int, List<SystemAwardItem>>();

    /// <summary>The cake group the current level bakes; 0 before one is drawn.</summary>
    public int curLevelCakeGroup { get; private set; }

    public static BakeActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new BakeActivityConfig();
            }
            return _current;
        }
    }

    public void Init()
    {
        _cakeGroups.Clear();
        MTJSONObject groups = ConfigTableUtil.ReadRows("BakeActivityCakeGroup", false);
        if (groups != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in groups.dict)
            {
                CakeGroupItem item = new CakeGroupItem();
                item.group = row.Value.GetInt(KeyBakeActivityCakeGroupEnum.group.ToString(), 0);
                item.cakeCount = row.Value.GetInt(KeyBakeActivityCakeGroupEnum.cakeCount.ToString(), 0);
                _cakeGroups.Add(item);
            }
        }

        _weights.Clear();
        MTJSONObject weights = ConfigTableUtil.ReadRows("BakeActivityCakeGroupWeight", false);
        if (weights != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in weights.dict)
            {
                WeightItem item = new WeightItem();
                item.level = row.Value.GetInt(KeyBakeActivityCakeGroupWeightEnum.level.ToString(), 0);
                MTJSONObject list = row.Value.Get(KeyBakeActivityCakeGroupWeightEnum.weights.ToString());
                item.weights = new int[list != null && list.isList ? list.list.Count : 0];
                for (int i = 0; i < item.weights.Length; i++)
                {
                    item.weights[i] = list.list[i].i;
                }
                _weights.Add(item);
            }
        }

        _awards.Clear();
        MTJSONObject awards = ConfigTableUtil.ReadRows("BakeActivityAwards", false);
        if (awards != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in awards.dict)
            {
                int group = row.Value.GetInt(KeyBakeActivityAwardsEnum.group.ToString(), 0);
                _awards[group] = SystemAwardList.Read(row.Value.Get(KeyBakeActivityAwardsEnum.awards.ToString()));
            }
        }
        curLevelCakeGroup = 0;
    }

    /// <summary>Pieces the smallest cake takes: the pieces to collect in a level.</summary>
    public int GetMinCakePieceCount()
    {
        int min = 0;
        for (int i = 0; i < _cakeGroups.Count; i++)
        {
            if (min == 0 || _cakeGroups[i].cakeCount < min)
            {
                min = _cakeGroups[i].cakeCount;
            }
        }
        return min;
    }

    /// <summary>
    /// Draws the cake group of the current level by the weights of the player's level (a group
    /// the cheat panel set wins) and gives the pieces that cake takes.
    /// </summary>
    public int GetRandomCurLevelCakePieceCount()
    {
        int group = 0;
        BakeActivityController controller = Singleton<ActivityManager>.Instance.GetController<BakeActivityController>(ActivityType.HappyCooking);
        if (controller != null && controller.cakeGroupForCheat > 0)
        {
            group = controller.cakeGroupForCheat;
        }
        else
        {
            int level = GameManager.Instance.User.CurrMaxLevel;
            int[] weights = null;
            int bestLevel = int.MinValue;
            for (int i = 0; i < _weights.Count; i++)
            {
                if (_weights[i].level <= level && _weights[i].level > bestLevel)
                {
                    bestLevel = _weights[i].level;
                    weights = _weights[i].weights;
                }
            }
            int index = weights == null ? -1 : MathUtil.RandomByWeight(weights);
            if (index >= 0 && index < _cakeGroups.Count)
            {
                group = _cakeGroups[index].group;
            }
        }
        curLevelCakeGroup = group;
        for (int i = 0; i < _cakeGroups.Count; i++)
        {
            if (_cakeGroups[i].group == group)
            {
                return _cakeGroups[i].cakeCount;
            }
        }
        return 0;
    }

    /// <summary>The awards of a baked cake of the group; empty when it has none.</summary>
    public List<SystemAwardItem> GetAwards(int group)
    {
        List<SystemAwardItem> awards;
        if (_awards.TryGetValue(group, out awards))
        {
            return awards;
        }
        return new List<SystemAwardItem>();
    }

    private static BakeActivityConfig _current = null;
}
