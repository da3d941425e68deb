/*
 * Per-user state for the daily-win event, stored as JSON on top of the base activity model.
 * paperCount is the spendable balance, while uiCachePaperCount is the last count the panel showed,
 * and the gap between them drives its count-up animation. Event fields are written only while the
 * activity is not both closed and past its close cutscene. In that case the base is told to clear
 * instead. Reading null data falls back to Reset, and missing keys load as zero or false.
 */
using UnityEngine;
using QuabeRex.Utils;

public class DailyWinActivityUserModel : ActivityUserModel
{
    public int paperCount = 0;
    //这个只用在ui界面上，界面上看到的数量，表现吗数量变化的逻辑
    public int uiCachePaperCount = 0;
    public int alreadyPassLevelNum = 0;
    public long lastRefreshPaperTime = 0;
    public bool isCanAutoShowUI = false;
    public bool hasOpenMainPanel = false;
    public bool hasGetFinalRewards = false;

    #region virtual

    // Serialize user data to json object
    public override QuabeRex.Utils.MTJSONObject SerializeToJson(bool clear = false)
    {
        // The clear flag is forced when isClosed and isCloseCutsceneTriggered are both true, since
        // && binds tighter than ||.
        QuabeRex.Utils.MTJSONObject jsonData = base.SerializeToJson(clear || isClosed && isCloseCutsceneTriggered);

        if (isClosed == false || isCloseCutsceneTriggered == false)
        {
            //save all info user need for daily win
            jsonData.Add("paperCount", paperCount);
            jsonData.Add("uiCachePaperCount", uiCachePaperCount);
            jsonData.Add("alreadyPassLevelNum", alreadyPassLevelNum);
            jsonData.Add("lastRefreshPaperTime", lastRefreshPaperTime);
            jsonData.Add("isCanAutoShowUI", isCanAutoShowUI);
            jsonData.Add("hasOpenMainPanel", hasOpenMainPanel);
            jsonData.Add("hasGetFinalRewards", hasGetFinalRewards);
        }
        return jsonData;
    }

    // Deserialize user model from json data
    public override void DeserializeFromJson(QuabeRex.Utils.MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            paperCount = (int)data.GetInt("paperCount", 0);
            uiCachePaperCount = (int)data.GetInt("uiCachePaperCount", 0);
            alreadyPassLevelNum = (int)data.GetInt("alreadyPassLevelNum", 0);
            lastRefreshPaperTime = (long)data.GetLong("lastRefreshPaperTime", 0);
            isCanAutoShowUI = data.GetBool("isCanAutoShowUI", false);
            hasOpenMainPanel = data.GetBool("hasOpenMainPanel", false);
            hasGetFinalRewards = data.GetBool("hasGetFinalRewards", false);
        }
        else
        {
            // With no data every field goes back to its default, the same state as a fresh model.
            Reset();
        }
    }

    // Reset local user model
    public override void Reset()
    {
        base.Reset();

        paperCount = 0;
        uiCachePaperCount = 0;
        alreadyPassLevelNum = 0;
        lastRefreshPaperTime = 0;
        isCanAutoShowUI = false;
        hasOpenMainPanel = false;
        hasGetFinalRewards = false;
    }

    #endregion
}
