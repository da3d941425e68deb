/*
 * Saved progress for the Find Ducks activity: duck counts, awards received, the last time ducks
 * were placed, and one-shot flags. These fields are written only while the activity is not both
 * closed and past its close cutscene. In that state the base data is cleared as well.
 */
using UnityEngine;
using QuabeRex.Utils;

public class FindDucksActivityUserModel : PromotionActivityUserModelBase
{
    public int ducksCount;
    public int ducksCache;
    public int awardReceivedCount;
    public long lastPutDucksTime;
    public bool isOncePlayedLevel;
    public int ducksCountOneDay;
    public bool hasAlertedMaxDuckCount;



    public override void Reset()
    {
        base.Reset();
        ducksCount = 0;
        ducksCache = 0;
        awardReceivedCount = 0;
        lastPutDucksTime = 0;
        isOncePlayedLevel = false;
        ducksCountOneDay = 0;
        hasAlertedMaxDuckCount = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Example: with isClosed true and the cutscene triggered, clear becomes true and no duck
        // fields are written, so a later load reads each of them as its default.
        MTJSONObject obj = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            obj.Add("ducksCount", ducksCount);
            obj.Add("ducksCache", ducksCache);
            obj.Add("awardReceivedCount", awardReceivedCount);
            obj.Add("lastPutDucksTime", lastPutDucksTime);
            obj.Add("isOncePlayedLevel", isOncePlayedLevel);
            obj.Add("ducksCountOneDay", ducksCountOneDay);
            obj.Add("hasAlertedMaxDuckCount", hasAlertedMaxDuckCount);
        }
        return obj;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            // Missing keys fall back to zero or false, the same values Reset uses.
            ducksCount = data.GetInt("ducksCount", 0);
            ducksCache = data.GetInt("ducksCache", 0);
            awardReceivedCount = data.GetInt("awardReceivedCount", 0);
            lastPutDucksTime = data.GetLong("lastPutDucksTime", 0);
            isOncePlayedLevel = data.GetBool("isOncePlayedLevel", false);
            ducksCountOneDay = data.GetInt("ducksCountOneDay", 0);
            hasAlertedMaxDuckCount = data.GetBool("hasAlertedMaxDuckCount", false);
        }
        else
        {
            // A null payload resets everything, base state included.
            Reset();
        }
    }
}
