using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the beach branch-level event: the level groups it may run with (BeachActivityLevels,
/// one row a group, its levels level_1..level_8 and awards reward_1..reward_3), and the map
/// points that open by the best run of wins (BeachActivityCommonConf, a row a map point id, "v0"
/// the wins in a row it needs).
/// </summary>
public class BeachActivityConfig
{
    private readonly HashSet<int> _levelGroups = new HashSet<int>();
    private readonly Dictionary<string, int> _pointUnlockWins = new Dictionary<string, int>();

    public static BeachActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new BeachActivityConfig();
            }
            return _current;
        }
    }

    public void Init()
    {
        _levelGroups.Clear();
        MTJSONObject levels = ConfigTableUtil.ReadRows("BeachActivityLevels", false);
        if (levels != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in levels.dict)
            {
                int group;
                if (int.TryParse(row.Key, out group))
                {
                    _levelGroups.Add(group);
                }
            }
        }

        _pointUnlockWins.Clear();
        MTJSONObject common = ConfigTableUtil.ReadRows("BeachActivityCommonConf", false);
        if (common != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in common.dict)
            {
                _pointUnlockWins[row.Key] = row.Value.GetInt(KeyBeachActivityCommonConfEnum.v0.ToString(), 0);
            }
        }
    }

    public bool IsLevelGroupLegal(int levelGroup)
    {
        return _levelGroups.Contains(levelGroup);
    }

    /// <summary>A map point stays locked until the best run reaches the wins it needs.</summary>
    public bool PointLocked(string pointId, int maxWinCount)
    {
        int wins;
        return pointId != null && _pointUnlockWins.TryGetValue(pointId, out wins) && maxWinCount < wins;
    }

    private static BeachActivityConfig _current = null;
}
