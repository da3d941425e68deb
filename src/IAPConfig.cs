/*
 * Loads the store product table from game config into a list of IAPItem records and serves lookups
 * by config key or store ID. IAPConfig.Current is a lazily created singleton whose items list
 * stays null until Init runs, so lookups need Init first. Lookups by store ID fall back to
 * SrDataConfig when the fixed table has no match. DiamondPayItem and PromotionDaily read prices
 * and rewards through these lookups.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

[Serializable]
public class IAPItem
{
    public string iapKey;
    public string iapID;
    public int type;
    /// <summary>
    /// Config price, used when store prices are unavailable (see DiamondPayItem.GetOffStr).
    /// </summary>
    public float defaultPrice;
    public string icon;
    public string desKey;
    public bool isFree;

    public List<SystemAwardItem> _awardItems = new List<SystemAwardItem>();

    public IAPItem()
    { }

	/// <summary>
	/// For one fixed key, the rewards come from SaveMoneyActivityController instead of the item's
	/// own list; every other key returns _awardItems.
	/// </summary>
	public List<SystemAwardItem> awardItems
	{
		get {
            if (iapKey == "com.matchington.mansion.savingpot499")
            {
				return SaveMoneyActivityController.AwardItems;
            }
            else
            {
                return _awardItems;
            }
		}
	}

	/// <summary>
	/// Appends to the existing list, so calling it twice duplicates rewards.
	/// </summary>
	public void InitAwardItems(List<MTJSONObject> jAwards)
	{
		for (int i = 0; i < jAwards.Count; ++i)
		{
			_awardItems.Add(new SystemAwardItem(jAwards[i]));
		}
	}
}

// Manager fixed iap item data.
public class IAPConfig
{
    private static IAPConfig _instance;

    public List<IAPItem> items;

    private IAPConfig()
    { }

    public static IAPConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPConfig();
            }
            return _instance;
        }
    }

	#region Public

    /// <summary>
    /// Linear search that returns the first item whose key compares equal, or null.
    /// </summary>
    public IAPItem GetIAPItemByKey(string key)
    {
        foreach (IAPItem item in items)
        {
            if (item.iapKey.CompareTo(key) == 0)
            {
                return item;
            }
        }
        return null;
    }

    public IAPItem GetIAPItemByID(string id)
    {
        foreach (IAPItem item in items)
        {
            if (item.iapID.CompareTo(id) == 0)
            {
                return item;
            }
        }

		// When no fixed item has this ID, the SR config is tried; the result is null when neither
		// has it.
		IAPItem item2 = SrDataConfig.Instance.GetIap(id);
		if (item2 != null)
		{
			return item2;
		}

		return null;
    }

    public string GetIAPIDByItem(IAPItem item)
    {
        if (item == null)
        {
            return null;
        }
        return item.iapID;
    }

    /// <summary>
    /// Expects one top-level object whose children are keyed by iapKey. More objects only log an
    /// error, and the first one is still used. Entries with an empty GooglePlayIapId are skipped,
    /// and each call replaces the items list.
    /// </summary>
    public void Init()
    {
        // Iap global config
        string fileName = IAPEnumsFileEnum.IAP.ToString();
        Dictionary<string, MTJSONObject> config = GameConfig.Instance.GetConfig(fileName).dict;
        if (config != null)
        {
            if (config.Count != 1)
            {
                MTDebug.LogError("IAPConfig::Init: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator enumerator = config.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> iapConfig = enumerator.Current.Value.dict;

            // Iap items config
            if (iapConfig.Count > 0)
            {
                string iapId = string.Empty;
                items = new List<IAPItem>(iapConfig.Count);
                enumerator = iapConfig.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemDic = enumerator.Current.Value.dict;
                    iapId = itemDic["GooglePlayIapId"].s; // Key distinction ios and gp is here
                    if (string.IsNullOrEmpty(iapId))
                    {
                        continue;
                    }
                    IAPItem item = new IAPItem();
                    item.iapKey = enumerator.Current.Key;
                    item.iapID = iapId;
                    // These reads use the dictionary indexer, so an entry missing one of these
                    // keys throws.
                    item.defaultPrice = itemDic["value"].f;
                    item.icon = itemDic["icon"].s;
                    item.desKey = itemDic["desKey"].s;
                    item.type = (int)itemDic["type"].i;
                    // Isfree is optional and is read from the entry object with a default of 0.
                    item.isFree = enumerator.Current.Value.GetInt("Isfree", 0) == 1;
    
                    item.InitAwardItems(itemDic["awards"].list);

                    items.Add(item);
                }

            }
            else
            {
                MTDebug.LogError("IAPConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("IAPConfig::Init: Config is null");
        }
    }

	#endregion

}
