using System.Collections.Generic;
using System.Text;
using QuabeRex.Utils;

/// <summary>
/// Store item from the secondary table, carrying its own interval string and a default duration of
/// 3600 seconds.
/// </summary>
public class SRIAP : IAPItem
{
    public string IntervalTime;
    public int DurationTime = 3600;

    public void SetIapData(MTJSONObject iapJson)
    {
        string key = null;
        key = "GooglePlayIapId";

        iapKey = iapJson.GetString("IapKey", string.Empty);
        iapID = iapJson.GetString(key, string.Empty);
        defaultPrice = iapJson.GetInt("value", 0);
        icon = iapJson.GetString("icon", string.Empty);
        // The description key reuses the store ID.
        desKey = iapID;
        type = iapJson.GetInt("type", 0);
        IntervalTime = iapJson.GetString("IntervalTime", string.Empty);
        isFree = iapJson.GetInt("Isfree", 0) == 1;

        // Rewards are read from Contents here rather than awards; the list must be present or this
        // throws.
        List<MTJSONObject> awardsJson = iapJson.Get("Contents").list;
        for (int i = 0; i < awardsJson.Count; ++i)
        {
            awardItems.Add(new SystemAwardItem(awardsJson[i]));
        }
    }
}
