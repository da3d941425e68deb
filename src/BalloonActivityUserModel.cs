using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Saved state of the balloon event: balloons (bombs) won in levels and not yet counted on the
/// map, the score they made, the rivals' names from the server and the rank last shown.
/// </summary>
public class BalloonActivityUserModel : ActivityUserModel
{
    /// <summary>Balloons won in levels, counted into the score when the map is shown.</summary>
    public int bombCache;
    public int playerScore;
    public int curRank;
    public int lastShownRank;
    public int lastShowIndex;
    public bool hasGotNPCHeadIconsAndNames;
    /// <summary>The award of the rank reached has been paid at the end.</summary>
    public bool hasGotFinalAwards;
    /// <summary>Rivals as the server sent them (fbId, name, score).</summary>
    public List<MTJSONObject> npcs = new List<MTJSONObject>();

    /// <summary>The player's rank: one more than the rivals scoring above the player.</summary>
    public void RefreshRankList()
    {
        int rank = 1;
        for (int i = 0; i < npcs.Count; i++)
        {
            if (npcs[i].GetInt("score", 0) > playerScore)
            {
                rank++;
            }
        }
        curRank = rank;
    }

    public override void Reset()
    {
        base.Reset();
        bombCache = 0;
        playerScore = 0;
        curRank = 0;
        lastShownRank = 0;
        lastShowIndex = 0;
        hasGotNPCHeadIconsAndNames = false;
        hasGotFinalAwards = false;
        npcs.Clear();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        json.Add("bombCache", bombCache);
        json.Add("playerScore", playerScore);
        json.Add("curRank", curRank);
        json.Add("lastShownRank", lastShownRank);
        json.Add("lastShowIndex", lastShowIndex);
        json.Add("hasGotNPCHeadIconsAndNames", hasGotNPCHeadIconsAndNames);
        json.Add("hasGotFinalAwards", hasGotFinalAwards);
        MTJSONObject npcsJson = MTJSONObject.CreateList();
        for (int i = 0; i < npcs.Count; i++)
        {
            npcsJson.list.Add(npcs[i]);
        }
        json.Add("npcs", npcsJson);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            bombCache = data.GetInt("bombCache", 0);
            playerScore = data.GetInt("playerScore", 0);
            curRank = data.GetInt("curRank", 0);
            lastShownRank = data.GetInt("lastShownRank", 0);
            lastShowIndex = data.GetInt("lastShowIndex", 0);
            hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames");
            hasGotFinalAwards = data.GetBool("hasGotFinalAwards");
            npcs.Clear();
            MTJSONObject npcsJson = data.Get("npcs");
            if (npcsJson != null && npcsJson.list != null)
            {
                npcs.AddRange(npcsJson.list);
            }
        }
    }
}
