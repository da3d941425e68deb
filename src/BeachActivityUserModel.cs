using QuabeRex.Utils;

/// <summary>
/// Saved state of the beach branch-level event: wins in a row, the best run, shovels (attempts)
/// left and the reward stages reached.
/// </summary>
public class BeachActivityUserModel : ActivityUserModel
{
    /// <summary>Levels won in a row; losing the last shovel sets it back to 0.</summary>
    public int winCount;
    /// <summary>Most wins in a row reached; the map points and level skins unlock by it.</summary>
    public int maxWinCount;
    /// <summary>Shovels left, 0..BeachActivityController.MAX_ENERGY_COUNT.</summary>
    public int energyLeft = BeachActivityController.MAX_ENERGY_COUNT;
    /// <summary>Win count at which the obstacle video tutorial last showed.</summary>
    public int lastBlockVideoTutorLevel;
    /// <summary>Reward stages paid: 0 none, 1 the first, 2 the second.</summary>
    public int rewardStatus;
    public bool isFirstCutsceneFinished;
    public bool isFirstGiftViewShowed;
    public bool isSecondCutsceneFinished;
    public bool isSecondGiftViewShowed;

    public override void Reset()
    {
        base.Reset();
        winCount = 0;
        maxWinCount = 0;
        energyLeft = BeachActivityController.MAX_ENERGY_COUNT;
        lastBlockVideoTutorLevel = 0;
        rewardStatus = 0;
        isFirstCutsceneFinished = false;
        isFirstGiftViewShowed = false;
        isSecondCutsceneFinished = false;
        isSecondGiftViewShowed = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        json.Add("winCount", winCount);
        json.Add("maxWinCount", maxWinCount);
        json.Add("energyLeft", energyLeft);
        json.Add("lastBlockVideoTutorLevel", lastBlockVideoTutorLevel);
        json.Add("rewardStatus", rewardStatus);
        json.Add("isFirstCutsceneFinished", isFirstCutsceneFinished);
        json.Add("isFirstGiftViewShowed", isFirstGiftViewShowed);
        json.Add("isSecondCutsceneFinished", isSecondCutsceneFinished);
        json.Add("isSecondGiftViewShowed", isSecondGiftViewShowed);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            winCount = data.GetInt("winCount", 0);
            maxWinCount = data.GetInt("maxWinCount", 0);
            energyLeft = data.GetInt("energyLeft", BeachActivityController.MAX_ENERGY_COUNT);
            lastBlockVideoTutorLevel = data.GetInt("lastBlockVideoTutorLevel", 0);
            rewardStatus = data.GetInt("rewardStatus", 0);
            isFirstCutsceneFinished = data.GetBool("isFirstCutsceneFinished");
            isFirstGiftViewShowed = data.GetBool("isFirstGiftViewShowed");
            isSecondCutsceneFinished = data.GetBool("isSecondCutsceneFinished");
            isSecondGiftViewShowed = data.GetBool("isSecondGiftViewShowed");
        }
    }
}
