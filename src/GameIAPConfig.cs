/*
 * Builds an in-memory list of purchasable offers from the IAP config table and finds offers by
 * config key or by store product id. Lookups only see what the last Init loaded; before Init they
 * return null for every key. Init takes the first top-level object of the table and turns each
 * child entry into a GameIapItem. Entries whose GooglePlayIapId is empty are dropped and never
 * reach the list. Both lookups scan the list in load order and return the first match.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class GameIAPConfig
{
	/// <summary>
	/// Created on first read of Instance; the constructor does no loading.
	/// </summary>
	private static GameIAPConfig _instance;

	public List<IGameIapItem> allIapItems = new List<IGameIapItem>();

	public GameIAPConfig()
	{
	}

	public static GameIAPConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameIAPConfig();
			}
			return _instance;
		}
	}

	public void Init()
	{
        // A launch after the first (back to the launcher) reads the table again.
        allIapItems.Clear();
        string confName = IAPConfEnumsFileEnum.IAPConf.ToString();
		Dictionary<string, MTJSONObject> wishConfigDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(confName).dict;
		if(wishConfigDict != null)
		{
			if(wishConfigDict.Count != 1)
			{
				MTDebug.LogError("GameIAPConfig::Init: Config should has only one object.");
			}
			var enumerator = wishConfigDict.GetEnumerator();
			// Only the first top-level entry is read; when the count is not one, the error above
			// is logged and the rest are ignored.
			enumerator.MoveNext();
			Dictionary<string, MTJSONObject> itemsDict = enumerator.Current.Value.dict;
			if(itemsDict.Count > 0)
			{
				enumerator = itemsDict.GetEnumerator();;
				while(enumerator.MoveNext())
				{
					GameIapItem item = new GameIapItem();
					item.iapKey = enumerator.Current.Value.GetString ("iapKey" , string.Empty);
					item.iapId = enumerator.Current.Value.GetString ("GooglePlayIapId" , string.Empty);
					if (string.IsNullOrEmpty(item.iapId)) {
						// Skipped entries are never added, so GetIAPItemByKey returns null for
						// their iapKey.
						continue;
					}

					item.originPriceIapKey = enumerator.Current.Value.GetString ("originPriceIapKey" , string.Empty);
					item.type = enumerator.Current.Value.GetInt ("type" , 0);
					float level = enumerator.Current.Value.GetFloat ("PriceLevel" , 0f);
					item.grade = Mathf.FloorToInt (level);
					// PriceLevel packs two numbers: 2.5 gives grade 2, and floor(25) % 10 gives
					// gradeLevel 5.
					item.gradeLevel = Mathf.FloorToInt (level*10)%10;
					item.defaultPrice = enumerator.Current.Value.GetFloat ("defaultPrice" , 0f);
					item.icon = enumerator.Current.Value.GetString ("icon" , string.Empty);
					item.iapTag = (IAPTag)enumerator.Current.Value.GetInt ("iapTag" , 0);
					item.InitAwardItems(enumerator.Current.Value["awards"].list);
					allIapItems.Add(item);
				}
			}
			else
			{
				MTDebug.LogError("GameIAPConfig::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("GameIAPConfig::Init: Config is null");
		}
	}

	public IGameIapItem GetIAPItemByKey (string iapKey)
	{
		// Null or empty ids return null at once, even if an item has an empty key.
		if(!string.IsNullOrEmpty(iapKey))
		{
			for(int i=0;i<allIapItems.Count;++i)
			{
				if(allIapItems[i].iapKey == iapKey)
				{
					return allIapItems[i];
				}
			}
		}
		return null;
	}

	public IGameIapItem GetIAPItemById (string iapId)
	{
		if(!string.IsNullOrEmpty(iapId))
		{
			for(int i=0;i<allIapItems.Count;++i)
			{
				if(allIapItems[i].iapId == iapId)
				{
					return allIapItems[i];
				}
			}
		}
		return null;
	}


}
