/*
 * Holds one offer's configured fields and derives its live prices and discount from
 * SolreTraManager by store id. The comparison offer is this item itself when originPriceIapKey is
 * empty, or else the item with that key in GameIAPConfig, which can be null. Award lists come from
 * InitAwardItems, except for one fixed key, which reads its list from SaveMoneyActivityController
 * instead.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One offer row. Live store prices are fetched from SolreTraManager by iapId.
/// </summary>
[Serializable]
public class GameIapItem : IGameIapItem
{
	List<SystemAwardItem> _awardItems = new List<SystemAwardItem>();
	public GameIapItem()
	{
	}

	public string iapKey {
		get;
		set;
	}

	public string iapId {
		get;
		set;
	}

	public IAPTag iapTag {
		get;
		set;
	}

	public string originPriceIapKey {
		get;
		set;
	}
	
	public int type {
		get;
		set;
	}
	
	public int grade {
		get;
		set;
	}
	
	public int gradeLevel {
		get;
		set;
	}

	public float defaultPrice {
		get;
		set;
	}


	public string icon {
		get;
		set;
	}

	public IGameIapItem originPriceIapItem {
		get {
			// A key that is set but not loaded yields null, and originPriceIapId then falls back
			// to this item's own iapId.
			return string.IsNullOrEmpty(originPriceIapKey ) ? this : GameIAPConfig.Instance.GetIAPItemByKey(originPriceIapKey);
		}
	}
	
	public string originPriceIapId {
		get {
			return originPriceIapItem != null ? originPriceIapItem.iapId : iapId;
		}
	}

	public double priceDouble {
		get {
			return QuabeRex.Purchase.SolreTraManager.Instance.PriceDoubleOfItem(iapId);
		}
	}

	public double originPriceDouble {
		get {
			return QuabeRex.Purchase.SolreTraManager.Instance.PriceDoubleOfItem(originPriceIapId);
		}
	}

	public string priceString {
		get {
			return QuabeRex.Purchase.SolreTraManager.Instance != null ? QuabeRex.Purchase.SolreTraManager.Instance.PriceStringOfItem(iapId) : string.Empty;
		}
	}
	
	public string originPriceString {
		get {
			return QuabeRex.Purchase.SolreTraManager.Instance != null ? QuabeRex.Purchase.SolreTraManager.Instance.PriceStringOfItem(originPriceIapId) : string.Empty;
		}
	}

	public List<SystemAwardItem> awardItems {
		get {
			if(iapKey == "com.matchington.mansion.savingpot499")
			{
				// For this key InitAwardItems has no visible effect, because the list comes from
				// the activity controller.
				return SaveMoneyActivityController.AwardItems;
			}
			else
			{
				return _awardItems;
			}
		}
	}

	public void InitAwardItems(List<MTJSONObject> jAwards)
	{
		// Clearing first means a repeated Init replaces the awards instead of appending to them.
		_awardItems.Clear();
		for(int i=0;i<jAwards.Count;++i) {
			_awardItems.Add(new SystemAwardItem(jAwards[i]));
		}
	}

	public bool PriceAvailable()
	{
        if(QuabeRex.Purchase.SolreTraManager.Instance == null)
            return false;
		if (defaultPrice == 0)
				return true;

		if(string.IsNullOrEmpty(priceString))
			return false;
		// Both the offer's own price and the comparison price must be present before the offer is
		// shown as priced.
		if( !string.IsNullOrEmpty (originPriceIapId) && string.IsNullOrEmpty ( originPriceString ))
			return false;

		return true;
	}

	public string  GetOffStr()
	{
		string a = "--";
		if(priceDouble > 0 && originPriceDouble > 0)
		{
			// Store prices: origin 10.0 and price 4.0 give (6 / 10) * 100 = 60, so the result is
			// "60"; any fraction rounds up, so 33.3 becomes "34".
			a = UnityEngine.Mathf.CeilToInt((float)((originPriceDouble - priceDouble) / originPriceDouble * 100)).ToString();
		}
		else if(originPriceIapItem != null)
		{
			float p = originPriceIapItem.defaultPrice;
			// Falls back to configured prices when either store price is not positive: origin
			// default 5 and own 2 give "60".
			a = UnityEngine.Mathf.CeilToInt((p-defaultPrice) / p * 100).ToString();
		}
		return a;
	}
	

	public int GetAwardItemCount(SysteItemType itemType, object subType)
	{
		int total = 0;
		for (int i = 0; i < awardItems.Count; ++i) {
			SystemAwardItem item = awardItems [i];
			if (item.type == itemType) {
				// A null subType counts every award of the type; otherwise subtypes match by their
				// ToString text.
				if(subType == null || (item.subType != null && item.subType.ToString() == subType.ToString()))
					total += item.num;
			}
		}
		return total;
	}

}
