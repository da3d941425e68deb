/*
 * Holds the saved savings-activity state: current money, the count the UI last displayed, and a
 * reached flag and an auto-show tag for each of the two targets. Serialization writes these fields
 * only while the activity is not both closed and past its close cutscene; in that case the base is
 * asked to clear instead.
 */
using QuabeRex.Utils;

public class SaveMoneyActivityUserModel : PromotionActivityUserModelBase
{
    public int curMoneyCount;
    public int uiRecordMoneyCount;

    public bool firstTargetArrive;
    public bool firstAutoShowTag;

    public bool secondTargetArrive;
    public bool secondAutoShowTag;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // The clear flag is forced on once the activity is closed and its close cutscene has run.
        var json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("curMoneyCount", curMoneyCount);
            json.Add("uiRecordMoneyCount", uiRecordMoneyCount);
            json.Add("firstTargetArrive", firstTargetArrive);
            json.Add("firstAutoShowTag", firstAutoShowTag);
            json.Add("secondTargetArrive", secondTargetArrive);
            json.Add("secondAutoShowTag", secondAutoShowTag);
        }

        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        // Missing keys fall back to 0 or false, and null data resets every field through Reset.
        if (data != null)
        {
            curMoneyCount = data.GetInt("curMoneyCount", 0);
            uiRecordMoneyCount = data.GetInt("uiRecordMoneyCount", 0);
            firstTargetArrive = data.GetBool("firstTargetArrive", false);
            firstAutoShowTag = data.GetBool("firstAutoShowTag", false);
            secondTargetArrive = data.GetBool("secondTargetArrive", false);
            secondAutoShowTag = data.GetBool("secondAutoShowTag", false);
        }
        else
        {
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        curMoneyCount = 0;
        uiRecordMoneyCount = 0;
        firstTargetArrive = false;
        firstAutoShowTag = false;
        secondTargetArrive = false;
        secondAutoShowTag = false;
    }
}
