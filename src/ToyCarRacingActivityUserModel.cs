using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Saved state of the toy-car race: the player's car, the score of red pieces collected, and how
/// many personal award tiers the score has reached (their awards wait in pendingAwards until
/// granted).
/// </summary>
public class ToyCarRacingActivityUserModel : ActivityUserModel
{
    public int carId = 1;
    /// <summary>A car has been chosen: the race is joined.</summary>
    public bool hasJoined;
    /// <summary>The end panel has shown once the time was up.</summary>
    public bool hasShownEndPanel;
    public int score;
    /// <summary>Personal award tiers reached, in table order.</summary>
    public int personalAwardsReached;
    public List<SystemAwardItem> pendingAwards = new List<SystemAwardItem>();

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
        }
    }
}
