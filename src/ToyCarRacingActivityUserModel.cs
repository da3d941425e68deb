using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Saved state of the toy-car race: the player's car, the score of red pieces collected, how
/// many personal award tiers the score has reached (their awards wait in pendingAwards until
/// granted), and the cars' teams, whose racers' pillows drive their car.
/// </summary>
public class ToyCarRacingActivityUserModel : ActivityUserModel
{
    /// <summary>The cars of the choice box (ToyCarRacing_Choose).</summary>
    public const int CAR_COUNT = 3;

    /// <summary>A car's racers (the animal ball's rivals, their score the pillows).</summary>
    public class Team
    {
        public int carId;
        public List<AnimalBallActivityUserModel.NPCModel> racers = new List<AnimalBallActivityUserModel.NPCModel>();
    }

    public int carId = 1;
    /// <summary>A car has been chosen: the race is joined.</summary>
    public bool hasJoined;
    /// <summary>The end panel has shown once the time was up.</summary>
    public bool hasShownEndPanel;
    public int score;
    /// <summary>Personal award tiers reached, in table order.</summary>
    public int personalAwardsReached;
    public List<SystemAwardItem> pendingAwards = new List<SystemAwardItem>();
    public List<Team> teams = new List<Team>();
    /// <summary>The award of the place the player's car finished has been paid.</summary>
    public bool hasGotTeamAwards;

    /// <summary>
    /// Makes each car's team: a racer of each NPC group that the player's group (by the levels
    /// passed a day) names; in the player's car the player races in the first group's place.
    /// </summary>
    public void MakeTeams(int dailyPassCount)
    {
        teams.Clear();
        AnimalBallActivityConfig tables = ToyCarActivityConfig.Current.npcTables;
        List<string> groups = tables.GetNpcGroupsByPlayerCategory(tables.GetPlayerCategory(dailyPassCount));
        for (int car = 1; car <= CAR_COUNT; car++)
        {
            Team team = new Team();
            team.carId = car;
            for (int i = car == carId ? 1 : 0; i < groups.Count; i++)
            {
                if (!string.IsNullOrEmpty(groups[i]))
                {
                    AnimalBallActivityUserModel.NPCModel racer = NewRacer();
                    racer.category = groups[i];
                    team.racers.Add(racer);
                }
            }
            teams.Add(team);
        }
        RefreshTeams(true);
    }

    /// <summary>
    /// Brings the racers' pillows up to the race's time (the first time from its start); past its
    /// end, up to the moment it ended.
    /// </summary>
    public void RefreshTeams(bool firstTime)
    {
        if (startTime == 0)
        {
            return;
        }
        long now = lastRefreshTime;
        if (timeLeft <= 0 && timeUpTime > 0)
        {
            now = System.Math.Min(now, timeUpTime);
        }
        System.DateTime nowTime = TimeUtil.FromUTCTimestamp(now).ToLocalTime();
        System.DateTime openTime = TimeUtil.FromUTCTimestamp(startTime).ToLocalTime();
        foreach (Team team in teams)
        {
            foreach (AnimalBallActivityUserModel.NPCModel racer in team.racers)
            {
                racer.RefreshNPCScore(firstTime, now, nowTime, startTime, openTime);
            }
        }
    }

    /// <summary>The team's pillows, the player's red pieces with them in the player's car.</summary>
    public int GetTeamScore(Team team)
    {
        int sum = team.carId == carId ? score : 0;
        foreach (AnimalBallActivityUserModel.NPCModel racer in team.racers)
        {
            sum += racer.score;
        }
        return sum;
    }

    /// <summary>The cars, most pillows first (a tie: the lower car first).</summary>
    public List<Team> GetStanding()
    {
        List<Team> standing = new List<Team>(teams);
        standing.Sort((a, b) => GetTeamScore(a) == GetTeamScore(b) ? a.carId.CompareTo(b.carId) : GetTeamScore(b).CompareTo(GetTeamScore(a)));
        return standing;
    }

    /// <summary>The place of the player's car, from 1.</summary>
    public int GetPlace()
    {
        return GetStanding().FindIndex(team => team.carId == carId) + 1;
    }

    private static AnimalBallActivityUserModel.NPCModel NewRacer()
    {
        AnimalBallActivityUserModel.NPCModel racer = new AnimalBallActivityUserModel.NPCModel();
        racer.config = ToyCarActivityConfig.Current.npcTables;
        racer.scoreUnit = 1;
        return racer;
    }

    /// <summary>
    /// Counts the personal award tiers the score now reaches; the awards of each newly reached
    /// tier wait in pendingAwards.
    /// </summary>
    public void UpdatePersonalAwardsLog()
    {
        List<ToyCarActivityConfig.PersonalAwardItem> tiers = ToyCarActivityConfig.Current.personalAwards;
        while (personalAwardsReached < tiers.Count && score >= tiers[personalAwardsReached].score)
        {
            pendingAwards.AddRange(tiers[personalAwardsReached].awards);
            personalAwardsReached++;
        }
    }

    public override void Reset()
    {
        base.Reset();
        carId = 1;
        hasJoined = false;
        hasShownEndPanel = false;
        score = 0;
        personalAwardsReached = 0;
        pendingAwards.Clear();
        teams.Clear();
        hasGotTeamAwards = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        json.Add("carId", carId);
        json.Add("hasJoined", hasJoined);
        json.Add("hasShownEndPanel", hasShownEndPanel);
        json.Add("score", score);
        json.Add("personalAwardsReached", personalAwardsReached);
        MTJSONObject awards = MTJSONObject.CreateList();
        foreach (SystemAwardItem award in pendingAwards)
        {
            awards.list.Add(award.SerializeToJson());
        }
        json.Add("pendingAwards", awards);
        MTJSONObject teamsJson = MTJSONObject.CreateList();
        foreach (Team team in teams)
        {
            MTJSONObject teamJson = MTJSONObject.CreateDict();
            teamJson.Add("carId", team.carId);
            MTJSONObject racers = MTJSONObject.CreateList();
            foreach (AnimalBallActivityUserModel.NPCModel racer in team.racers)
            {
                racers.list.Add(racer.SerializeToJson());
            }
            teamJson.Add("racers", racers);
            teamsJson.list.Add(teamJson);
        }
        json.Add("teams", teamsJson);
        json.Add("hasGotTeamAwards", hasGotTeamAwards);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            carId = data.GetInt("carId", 1);
            hasJoined = data.GetBool("hasJoined");
            hasShownEndPanel = data.GetBool("hasShownEndPanel");
            score = data.GetInt("score", 0);
            personalAwardsReached = data.GetInt("personalAwardsReached", 0);
            pendingAwards = SystemAwardList.Read(data.Get("pendingAwards"));
            hasGotTeamAwards = data.GetBool("hasGotTeamAwards");
            teams.Clear();
            MTJSONObject teamsJson = data.Get("teams");
            if (teamsJson != null && teamsJson.isList)
            {
                foreach (MTJSONObject teamJson in teamsJson.list)
                {
                    Team team = new Team();
                    team.carId = teamJson.GetInt("carId", 0);
                    MTJSONObject racers = teamJson.Get("racers");
                    if (racers != null && racers.isList)
                    {
                        foreach (MTJSONObject racerJson in racers.list)
                        {
                            AnimalBallActivityUserModel.NPCModel racer = NewRacer();
                            racer.DeserializeFromJson(racerJson);
                            team.racers.Add(racer);
                        }
                    }
                    teams.Add(team);
                }
            }
        }
    }
}
