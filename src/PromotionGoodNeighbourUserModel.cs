/*
 * Holds the saved state of a promotion stored under the key goodNeighbourData: the current and
 * previous gift purchase keys, two gift times and a coin figure. Saving with clear writes only
 * what the base writes, and loading null data resets every field.
 */
using QuabeRex.Utils;
using UnityEngine;


public class PromotionGoodNeighbourUserModel : PromotionLocalUserModelBase
{
    public string currentGiftIapKey = string.Empty;
    public string lastGiftIapKey = string.Empty;
    public long nextGiftTime = 0;
    public long lastGiftTime = 0;
    public int costCoins = 0;

    public override string GetMainKey()
    {
        return "goodNeighbourData";
    }

    public override void SetCompleted()
    {
        base.SetCompleted();
        // Completion moves a non-empty current key into lastGiftIapKey and empties the current
        // one; with no current key, lastGiftIapKey is kept.
        if (!string.IsNullOrEmpty(this.currentGiftIapKey))
        {
            this.lastGiftIapKey = this.currentGiftIapKey;
            this.currentGiftIapKey = string.Empty;
        }
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        if (!clear)
        {
            json.Add("currentGiftIapKey", this.currentGiftIapKey);
            json.Add("lastGiftIapKey", this.lastGiftIapKey);
            json.Add("nextGiftTime", this.nextGiftTime);
            json.Add("lastGiftTime", this.lastGiftTime);
            json.Add("costCoins", this.costCoins);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            // Missing keys fall back to the same defaults that Reset sets.
            this.currentGiftIapKey = data.GetString("currentGiftIapKey", string.Empty);
            this.lastGiftIapKey = data.GetString("lastGiftIapKey", string.Empty);
            this.nextGiftTime = data.GetLong("nextGiftTime", 0);
            this.lastGiftTime = data.GetLong("lastGiftTime", 0);
            this.costCoins = data.GetInt("costCoins", 0);
        }
        else
        {
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        this.currentGiftIapKey = string.Empty;
        this.lastGiftIapKey = string.Empty;
        this.nextGiftTime = 0;
        this.lastGiftTime = 0;
        this.costCoins = 0;
    }
}
