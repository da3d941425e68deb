/*
 * Loads the game-shop IAP entries from the GameShopIAPConf config into a lazily created shared
 * instance, then finds them by key or id. Init reads only the first top-level object of the
 * config. It turns each child of that object into a GameShopIapItem holding iapKey and order, and
 * appends it to shopIAPItems. Both lookups scan that list, so Init must run before them.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class GameShopIAPConfig
{
	static private GameShopIAPConfig _instance;
	static public GameShopIAPConfig Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameShopIAPConfig();
			return _instance;
		}
	}

	public List<IGameShopIapItem> shopIAPItems = new List<IGameShopIapItem>();

	/// <summary>
	/// gameShopIAPConf
	/// "GameShopIAPConf":{
	///"GameShopIAPConf0":{
	///"iapKey":"SmallPackage_0.99"
	///"order":0
	///}
	/// </summary>
	public void Init() 
	{
		string confName = IAPConfEnumsFileEnum.GameShopIAPConf.ToString();
		Dictionary<string, MTJSONObject> allConfigDict = Singleton<GameConfig>.Instance.GetConfig (confName).dict;
		if (allConfigDict != null)
		{
			if (allConfigDict.Count != 1)
			{
				MTDebug.LogError ("GameShopIAPConfig::Init: Config should has only one object.");
			}

			// Only the first top-level entry is read. When the count check above fails, the error
			// is logged and any further entries are ignored.
			var allConfigEnumer = allConfigDict.GetEnumerator ();
			allConfigEnumer.MoveNext ();
			Dictionary<string, MTJSONObject> dict = allConfigEnumer.Current.Value.dict;

			if (dict.Count > 0)
			{
				var enumer = dict.GetEnumerator();
				// Items are appended in the dictionary's enumeration order, not sorted by the
				// order field. The list is not cleared first, so a second Init call adds every
				// item again.
				while (enumer.MoveNext())
				{
					var dictJson = enumer.Current.Value;

					GameShopIapItem t = new GameShopIapItem() ;
					t.iapKey               = dictJson.GetString("iapKey",             ""); 
					t.order				   = dictJson.GetInt("order", 0);
					shopIAPItems.Add(t);
                }
            }
			else
			{
				MTDebug.LogError ("GameShopIAPConfig::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError ("GameShopIAPConfig::Init: Config is null");
		}
	}

	/// <summary>
	/// 通过IapKey来读取GameShopIAPItem
	/// </summary>
	/// <returns>The game shop iap item by key.</returns>
	/// <param name="iapKey">Iap key.</param>
	public IGameShopIapItem GetShopIapItemByIapKey(string iapKey)
	{
		// A null or empty argument returns null without scanning. Otherwise the first item whose
		// value matches wins.
		if (!string.IsNullOrEmpty(iapKey))
		{
			for (int i=0; i<shopIAPItems.Count; i++)
			{
				if (shopIAPItems[i].iapKey == iapKey)
				{
					return shopIAPItems[i];
				}
			}
		}
		return null;
	}

	public IGameShopIapItem GetShopIapItemByIapId(string iapId)
	{
		if (!string.IsNullOrEmpty(iapId))
		{
			for (int i=0; i<shopIAPItems.Count; i++)
			{
	            if (shopIAPItems[i].iapId == iapId)
	            {
	                return shopIAPItems[i];
	            }
			}
		}
		return null;
	}
}
