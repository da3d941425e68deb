using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the toy-car race: the common values (ToyCarActivityCommonConf, one value "v0" a row
/// by name), the personal awards by score (ToyCarActivityPersonalAwards, in table order), the
/// other racers' tables (ToyCarActivityPlayerGroup, ToyCarActivityNPCGroup) and the team awards
/// by the car's place (ToyCarActivityTeamAwards, in table order).
/// </summary>
public class ToyCarActivityConfig
{
    public struct PersonalAwardItem
    {
        public int score;
        public List<SystemAwardItem> awards;
    }

    /// <summary>Score a red piece collected in a level is worth.</summary>
    public int scoreMagnification = 1;

    public List<PersonalAwardItem> personalAwards = new List<PersonalAwardItem>();

    /// <summary>
    /// The racers' tables as the animal ball's rivals read theirs: a player's group by the levels
    /// passed a day (its lowest count DailyMinPassCount) names the NPC groups NPCGroup1-4; an NPC
    /// group's racer passes minDailyPass to maxDailyPass levels a day, one each refreshSpeed
    /// minutes, each bringing minPillowCountPerMission to maxPillowCountPerMission pillows.
    /// </summary>
    public AnimalBallActivityConfig npcTables = new AnimalBallActivityConfig();

    /// <summary>The awards of the team whose car finishes first, second ... (a place past the rows: none).</summary>
    public List<List<SystemAwardItem>> teamAwards = new List<List<SystemAwardItem>>();

    public static ToyCarActivityConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new ToyCarActivityConfig();
            }
            return _current;
        }
    }

    public void Init()
    {
        scoreMagnification = 1;
        MTJSONObject common = ConfigTableUtil.ReadRows("ToyCarActivityCommonConf", false);
        if (common != null)
        {
            MTJSONObject row = common.Get("scoreMagnification");
            if (row != null)
            {
                scoreMagnification = row.GetInt(KeyToyCarActivityCommonConfEnum.v0.ToString(), 1);
            }
        }

        personalAwards.Clear();
        MTJSONObject awards = ConfigTableUtil.ReadRows("ToyCarActivityPersonalAwards", false);
        if (awards != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in awards.dict)
            {
                PersonalAwardItem item = new PersonalAwardItem();
                item.score = row.Value.GetInt(KeyToyCarActivityPersonalAwardsEnum.score.ToString(), 0);
                item.awards = SystemAwardList.Read(row.Value.Get(KeyToyCarActivityPersonalAwardsEnum.awards.ToString()));
                personalAwards.Add(item);
            }
        }

        npcTables.userCategoryItems.Clear();
        MTJSONObject players = ConfigTableUtil.ReadRows("ToyCarActivityPlayerGroup", false);
        if (players != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in players.dict)
            {
                List<string> groups = new List<string>();
                for (var key = KeyToyCarActivityPlayerGroupEnum.NPCGroup1; key <= KeyToyCarActivityPlayerGroupEnum.NPCGroup4; key++)
                {
                    groups.Add(row.Value.GetString(key.ToString(), string.Empty));
                }
                npcTables.userCategoryItems.Add(new AnimalBallUserCategoryItem(row.Key,
                    row.Value.GetInt(KeyToyCarActivityPlayerGroupEnum.DailyMinPassCount.ToString(), 0), groups));
            }
        }

        // The rolls exclude their upper bound, so each max is taken one up to be reached.
        npcTables.npcCategoryItems.Clear();
        MTJSONObject npcGroups = ConfigTableUtil.ReadRows("ToyCarActivityNPCGroup", false);
        if (npcGroups != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in npcGroups.dict)
            {
                npcTables.npcCategoryItems.Add(new AnimalBallNpcCategoryItem(row.Key, 1,
                    row.Value.GetInt(KeyToyCarActivityNPCGroupEnum.minDailyPass.ToString(), 0),
                    row.Value.GetInt(KeyToyCarActivityNPCGroupEnum.maxDailyPass.ToString(), 0) + 1,
                    row.Value.GetInt(KeyToyCarActivityNPCGroupEnum.minPillowCountPerMission.ToString(), 0),
                    row.Value.GetInt(KeyToyCarActivityNPCGroupEnum.maxPillowCountPerMission.ToString(), 0) + 1,
                    row.Value.GetInt(KeyToyCarActivityNPCGroupEnum.refreshSpeed.ToString(), 0)));
            }
        }

        teamAwards.Clear();
        MTJSONObject teams = ConfigTableUtil.ReadRows("ToyCarActivityTeamAwards", false);
        if (teams != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in teams.dict)
            {
                teamAwards.Add(SystemAwardList.Read(row.Value.Get(KeyToyCarActivityTeamAwardsEnum.awards.ToString())));
            }
        }
    }

    private static ToyCarActivityConfig _current = null;
}
