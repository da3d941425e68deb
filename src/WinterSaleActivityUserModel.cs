/*
 * Saved state for the winter sale, adding the last automatic main-UI display time and the gift
 * purchase state to the base promotion fields.
 */
using QuabeRex.Utils;

public class WinterSaleActivityUserModel : PromotionActivityUserModelBase
{
    public long lastAutoShowMainUITime;
    public int giftPurchaseState = 0;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the promotion is closed and its close cutscene has run, the base serializes with
        // clear set and these two fields are left out; in every other case they are written.
        MTJSONObject jsonObj = base.SerializeToJson(clear || isClosed && isCloseCutsceneTriggered);
        
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            jsonObj.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            jsonObj.Add("giftPurchaseState", giftPurchaseState);
        }

        return jsonObj;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        
        // Null data resets everything to defaults; missing keys fall back to 0.
        if (data != null)
        {
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0);
            giftPurchaseState = data.GetInt("giftPurchaseState", 0);     
        }
        else
        {
            Reset();   
        }
    }

    public override void Reset()
    {
        base.Reset();

        lastAutoShowMainUITime = 0;
        giftPurchaseState = 0;
    }
    
}
