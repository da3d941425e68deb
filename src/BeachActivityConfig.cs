using System;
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
    private readonly Dictionary<int, List<int>> _levels = new Dictionary<int, List<int>>();
    private readonly Dictionary<int, List<string>> _rewards = new Dictionary<int, List<string>>();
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
        _levels.Clear();
        _rewards.Clear();
        MTJSONObject levels = ConfigTableUtil.ReadRows("BeachActivityLevels", false);
        if (levels != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in levels.dict)
            {
                int group;
                if (int.TryParse(row.Key, out group))
                {
                    _levelGroups.Add(group);
                    List<int> ids = new List<int>();
                    List<string> rewards = new List<string>();
                    foreach (KeyBeachActivityLevelsEnum key in Enum.GetValues(typeof(KeyBeachActivityLevelsEnum)))
                    {
                        if (key <= KeyBeachActivityLevelsEnum.level_8)
                        {
                            ids.Add(row.Value.GetInt(key.ToString(), 0));
                        }
                        else
                        {
                            rewards.Add(row.Value.GetString(key.ToString(), string.Empty));
                        }
                    }
                    _levels[group] = ids;
                    _rewards[group] = rewards;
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

    /// <summary>The group's level ids, level_1..level_8.</summary>
    public List<int> GetLevels(int levelGroup)
    {
        List<int> ids;
        return _levels.TryGetValue(levelGroup, out ids) ? ids : new List<int>();
    }

    /// <summary>The group's award of a reward stage (0-based), e.g. "Diamond.50"; empty if none.</summary>
    public string GetReward(int levelGroup, int stage)
    {
        List<string> rewards;
        return _rewards.TryGetValue(levelGroup, out rewards) && stage < rewards.Count ? rewards[stage] : string.Empty;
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
