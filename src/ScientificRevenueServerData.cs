/*
 * Holds a fixed table of ad keys and their SKU lists, and builds payment-wall ads and slots from
 * it in the SDK's own types. Prices and badges are random, so repeated calls for the same key give
 * different slots. One lazily created instance is shared through Instance.
 */
using System;
using System.Collections.Generic;
using ScientificRevenuePlugin;
using ScientificRevenuePlugin.ScientificRevenuePurchase;
using UnityEngine;

public class ScientificRevenueServerData
{
    private static ScientificRevenueServerData _Instance;
    private Dictionary<string, string[]> dataPool;

    /// <summary>
    /// The table is filled in the constructor, so Instance is ready to use right away.
    /// </summary>
    public ScientificRevenueServerData()
    {
        Init();
    }

    public static ScientificRevenueServerData Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new ScientificRevenueServerData();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Calling this again rebuilds the table from scratch; duplicate keys within one call would
    /// make Add throw.
    /// </summary>
    public void Init()
    {
        dataPool = new Dictionary<string, string[]>();
        //Staring IAP
        dataPool.Add("Coins",new string[]
        {
            "com.matchington.mansion.sr_01_2",
            "com.matchington.mansion.sr_01_3",
            "com.matchington.mansion.sr_01_4",
            "com.matchington.mansion.sr_01_5",
            "com.matchington.mansion.sr_01_6",
            "com.matchington.mansion.sr_01_7"
        });
        //Daily Deal IAP
        dataPool.Add("DailyPromo",new string[]
        {
            "com.matchington.mansion.sr_01_20"
        });
        //New Neighbor Deal IAP
        dataPool.Add("NewNeighborDeal",new string[]
        {
            "com.matchington.mansion.sr_01_18"
        });
    }

    /// <summary>
    /// Each ad carries only its key; the other ad fields are left at their defaults.
    /// </summary>
    public List<PaymentWallAd> GetAds()
    {
        List<PaymentWallAd> ads = new List<PaymentWallAd>();

        foreach (var adKey in dataPool.Keys)
        {
            PaymentWallAd ad;
            ad = new PaymentWallAd();
            ad.key = adKey;
            ads.Add(ad);
        }
        return ads;
    }

    /// <summary>
    /// An unknown key yields an empty array.
    /// </summary>
    public PaymentWallSlot[] GetSlots(string adKey)
    {
        List<PaymentWallSlot> slots = new List<PaymentWallSlot>();
        foreach (var key in dataPool.Keys)
        {
            if (adKey == key)
            {
                string[] iaps = dataPool[adKey];
                for (int j = 0; j < iaps.Length; j++)
                {
                    PaymentWallSlot slot;
                    slot = new PaymentWallSlot();
                    slot.sku = iaps[j];
                    // Float Random.Range includes both ends, so the price lies between 1 and 5 and
                    // is formatted as currency with two decimals in the current culture.
                    slot.originalPrice = string.Format("{0:C2}", UnityEngine.Random.Range(1f, 5f));
                    // The integer range excludes 100, so 0–69 gives no badge (70%), 70–84 gives
                    // "1" (15%) and 85–99 gives "2" (15%).
                    var iRandom = UnityEngine.Random.Range(0, 100);
                    if (iRandom < 70)
                    {
                        slot.badge = "";
                    }
                    else if(iRandom < 85)
                    {
                        slot.badge = "1";
                    }
                    else
                    {
                        slot.badge = "2";
                    }
                    slots.Add(slot);
                }
            }
        }
        return slots.ToArray();
    }
}
