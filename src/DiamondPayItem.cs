/*
 * Describes one purchasable offer and its pricing. It is built either from a config row or from a
 * store item, takes its rewards and store ID from IAPConfig by iapKey, and asks SolreTraManager
 * lazily for live prices. GetOffStr turns live or config prices into a whole-number discount
 * percent, and PriceAvailable allows display only once those prices are known. SetIntervalTime and
 * GetIntervalTime turn an "a~b" range into a random delay. SerializeToJson and DeserializeFromJson
 * write and read the same keys, though ComeOutCoins, num and originalPriceDouble are not among
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;

[System.Serializable]
public class DiamondPayItem
{
    // config -------------------------------------------
    public string iapKey;//配置中的Key 相当于策划的ID bundel_17
    public string iapId;//对应谷歌的 com.matchington.mansion.bundle17
    public List<SystemAwardItem> awardItems;
    public int order;
    public int num;
    public string icon;
    public int special;
    public string originalPriceIapId;
    /// <summary>
    /// Cache filled by GetOriginalPriceString; it is also persisted, so a restored item reuses it
    /// without a store lookup.
    /// </summary>
    public string originalPriceStr;
    /// <summary>
    /// Cache for GetOriginalPriceDouble, where 0 means not fetched yet.
    /// </summary>
    public double originalPriceDouble;
    /// <summary>
    /// Cash threshold: PromotionDaily.NextTimeGiftLogic offers the item only while the user's
    /// CashBase is below it. It is set only for SaleType 1 rows and is not persisted, so a restored
    /// item reads 0.
    /// </summary>
    public int ComeOutCoins;
    public int Grade;//档次
    public int GradeLevel;//档次等级
    /// <summary>
    /// Offer lifetime in seconds, compared with elapsed UTC seconds in PromotionDaily.
    /// </summary>
    public int DurationTime;
    /// <summary>
    /// Bounds read by GetIntervalTime; both stay 0 when no interval is given.
    /// </summary>
    private int IntervalTimeStart;
    private int IntervalTimeEnd;
    // config -------------------------------------------

    public DiamondPayItem()
    { }

    /// <summary>
    /// The indexer reads need every listed key, and a missing one throws KeyNotFoundException. The
    /// original-price store ID comes from the "DiscountRate" column.
    /// </summary>
    public DiamondPayItem(Dictionary<string, MTJSONObject> date)
    {
        order = date["order"].i;
        iapKey = date["iapKey"].s;
        num = date["num"].i;
        icon = date["icon"].s;
        special = date["special"].i;
        originalPriceIapId = date["DiscountRate"].s;
        DurationTime = date["DurationTime"].i;
        Grade = Mathf.FloorToInt(date["PriceLevel"].f);
        // Only SaleType 1 rows carry the coin threshold, interval and grade level. PriceLevel
        // packs grade and level: with 2.5, Grade = 2 and GradeLevel = floor(25) % 10 - 1 = 4.
        if (date["SaleType"].i == 1)
        {
            ComeOutCoins = date["ComeOutCoins"].i;
            SetIntervalTime(date["IntervalTime"].s);
            float priceLv = date["PriceLevel"].f;
            Grade = Mathf.FloorToInt(priceLv);
            GradeLevel = Mathf.FloorToInt(priceLv * 10f) % 10 - 1;
        }

        // When iapKey is not configured, awardItems and iapId stay null.
        IAPItem iap = IAPConfig.Current.GetIAPItemByKey(iapKey);
        if (iap != null)
        {
            awardItems = iap.awardItems;
            iapId = IAPConfig.Current.GetIAPIDByItem(iap);
        }
    }

    /// <summary>
    /// An offer of the payment wall adKey: the store item with the slot data that SetSrData put
    /// on it.
    /// </summary>
    public DiamondPayItem(string adKey, SRIAP item)
    {
        iapKey = item.iapKey;
        iapId = item.iapID;
        icon = item.icon;
        awardItems = item.awardItems;
        DurationTime = item.DurationTime;
        originalPriceIapId = item.originalPriceIapId;
        SetIntervalTime(item.IntervalTime);
    }

    #region Public Method

    /// <summary>
    /// Fetches the formatted store price once and caches it; a null or empty result is requested
    /// again on the next call.
    /// </summary>
    public string GetOriginalPriceString()
    {
        if (string.IsNullOrEmpty(originalPriceStr) && originalPriceIapId != null)
        {
            originalPriceStr = SolreTraManager.Instance.PriceStringOfItem(originalPriceIapId);
        }

        return originalPriceStr;
    }

    public double GetOriginalPriceDouble()
    {
        // Because 0 also means "not fetched", a store price of 0 is looked up again on every call.
        if (originalPriceDouble == 0 && originalPriceIapId != null)
        {
            originalPriceDouble = SolreTraManager.Instance.PriceDoubleOfItem(originalPriceIapId);
        }

        return originalPriceDouble;
    }

    /// <summary>
    /// Returns the discount percent as text, rounded up, or "--" when iapKey is unknown or no price
    /// pair is found. Store prices win: 3.99 against 9.99 gives ceil(60.06) = 61. Without both
    /// store prices, it falls back to the config defaultPrice of this item and of the
    /// original-price item.
    /// </summary>
    public string GetOffStr()
    {
        string offStr = "--";
        IAPItem iap = IAPConfig.Current.GetIAPItemByKey(iapKey);
        if (iap != null)
        {
            double price = SolreTraManager.Instance.PriceDoubleOfItem(iap.iapID);
            double originalPrice = GetOriginalPriceDouble();
            if (price > 0 && originalPrice > 0)
            {
                offStr = Mathf.CeilToInt((float)((originalPrice - price) / originalPrice * 100.0)).ToString();
            }
            else
            {
                IAPItem originalIap = IAPConfig.Current.GetIAPItemByID(originalPriceIapId);
                if (originalIap != null)
                {
                    float originalValue = originalIap.defaultPrice;
                    offStr = Mathf.CeilToInt((originalValue - iap.defaultPrice) / originalValue * 100).ToString();
                }
            }
        }
        return offStr;
    }

    /// <summary>
    /// True when both managers exist and the item is free, or when both its own store price string
    /// and its original price string are non-empty.
    /// </summary>
    public bool PriceAvailable()
    {
        if (SolreTraManager.Instance == null || IAPConfig.Current == null)
        {
            return false;
        }

        IAPItem item = IAPConfig.Current.GetIAPItemByID(iapId);
        if (item != null && item.isFree)
        {
            return true;
        }

        string priceStr = SolreTraManager.Instance.PriceStringOfItem(iapId);
        if (string.IsNullOrEmpty(priceStr))
        {
            return false;
        }

        string originalPriceStr = GetOriginalPriceString();
        if (string.IsNullOrEmpty(originalPriceStr))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sums num over the rewards of the given type; awardItems must be set.
    /// </summary>
    public int GetAwardNum(SysteItemType type, object subType)
    {
        int awardNum = 0;
        for (int i = 0; i < awardItems.Count; ++i)
        {
            SystemAwardItem item = awardItems[i];
            if (item.type == type)
            {
                // A null sub-type counts every reward of the type; otherwise the match is by
                // value equality on the boxed object.
                if (object.Equals(item.subType, subType) || subType == null)
                {
                    awardNum += item.num;
                }
            }
        }
        return awardNum;
    }

    /// <summary>
    /// Parses "start~end" or a single number, e.g. "600~1200" gives 600 and 1200, and "900" gives
    /// 900 for both. An empty string or more than two parts changes nothing, and a failed parse
    /// leaves that bound unchanged.
    /// </summary>
    public void SetIntervalTime(string IntervalTimeStr)
    {
        if (string.IsNullOrEmpty(IntervalTimeStr))
            return;

        string[] _IntervalTime = IntervalTimeStr.Split('~');
        if (_IntervalTime.Length == 1)
        {
            int val;
            if (int.TryParse(_IntervalTime[0], out val))
            {
                IntervalTimeStart = val;
                IntervalTimeEnd = val;
            }
        }
        else if (_IntervalTime.Length == 2)
        {
            int val;
            if (int.TryParse(_IntervalTime[0], out val))
            {
                IntervalTimeStart = val;
            }

            if (int.TryParse(_IntervalTime[1], out val))
            {
                IntervalTimeEnd = val;
            }
        }
    }

    public int GetIntervalTime()
    {
        // Unity's int Random.Range excludes the upper bound, so 600~1200 yields 600 to 1199; equal
        // bounds return that value.
        return UnityEngine.Random.Range(IntervalTimeStart, IntervalTimeEnd);
    }
    #endregion

    #region Data

    /// <summary>
    /// Reads the keys SerializeToJson writes, defaulting missing ones to 0 or empty. The award list
    /// replaces any previous one and is read from an "awardItems" list.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // config
        order = curJson.GetInt("order", 0);
        iapKey = curJson.GetString("iapKey", string.Empty);
        iapId = curJson.GetString("iapId", string.Empty);
        icon = curJson.GetString("icon", string.Empty);
        special = curJson.GetInt("special", 0);
        originalPriceIapId = curJson.GetString("originalPriceIapId", string.Empty);
        originalPriceStr = curJson.GetString("originalPriceStr", string.Empty);
        DurationTime = curJson.GetInt("DurationTime", 0);
        IntervalTimeStart = curJson.GetInt("IntervalTimeStart", 0);
        IntervalTimeEnd = curJson.GetInt("IntervalTimeEnd", 0);
        Grade = curJson.GetInt("Grade", 0);
        GradeLevel = curJson.GetInt("GradeLevel", 0);

        // awards
        awardItems = new List<SystemAwardItem>();
        List<MTJSONObject> awardsJson = curJson.Get("awardItems").list;
        for (int i = 0; i < awardsJson.Count; ++i)
        {
            awardItems.Add(new SystemAwardItem(awardsJson[i]));
        }
    }

    /// <summary>
    /// Writes the fields DeserializeFromJson restores plus each reward's own JSON; awardItems must
    /// be non-null.
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject curJson = MTJSONObject.CreateDict();

        // config
        curJson.Set("order", order);
        curJson.Set("iapKey", iapKey);
        curJson.Set("iapId", iapId);
        curJson.Set("icon", icon);
        curJson.Set("special", special);
        curJson.Set("originalPriceIapId", originalPriceIapId);
        curJson.Set("originalPriceStr", originalPriceStr);
        curJson.Set("DurationTime", DurationTime);
        curJson.Set("IntervalTimeStart", IntervalTimeStart);
        curJson.Set("IntervalTimeEnd", IntervalTimeEnd);
        curJson.Set("Grade", Grade);
        curJson.Set("GradeLevel", GradeLevel);

        // awards
        MTJSONObject awardsJson = MTJSONObject.CreateList();
        for (int i = 0; i < awardItems.Count; ++i)
        {
            awardsJson.Add(awardItems[i].SerializeToJson());
        }
        curJson.Set("awardItems", awardsJson);
        
        return curJson;
    }

    /// <summary>
    /// Logging text of the persisted scalar fields; the rewards are not included.
    /// </summary>
    public override string ToString()
    {
        string str = string.Format(
            "order:{0}, iapKey:{1}, iapId:{2}, icon:{3}, special:{4}, " +
            "originalPriceIapId:{5}, originalPriceStr:{6}, DurationTime:{7}, " +
            "IntervalTimeStart:{8}, IntervalTimeEnd:{9}, Grade:{10}, GradeLevel:{11}",
            order, iapKey, iapId, icon, special,
            originalPriceIapId, originalPriceStr, DurationTime,
            IntervalTimeStart, IntervalTimeEnd, Grade, GradeLevel);

        return str;
    }

    #endregion
}
