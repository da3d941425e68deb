/*
 * Adds lastPurchasedNum, the count the progress animation last showed, to the shared promotion
 * user model. It is saved, loaded with a default of 0 and zeroed on reset.
 */
using QuabeRex.Utils;

public class ChristmasSaleActivityUserModel : PromotionActivityUserModelBase
{
    public int lastPurchasedNum;
    
    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // When the activity is closed and its close cutscene has played, the base data is cleared
        // and lastPurchasedNum is left out.
        MTJSONObject data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            data.Add("lastPurchasedNum", lastPurchasedNum);
        }
        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            lastPurchasedNum = data.GetInt("lastPurchasedNum", 0);
        }
        else
        {
            Reset();
        }
    }
    
    public override void Reset()
    {
        base.Reset();
        lastPurchasedNum = 0;
    }
}
