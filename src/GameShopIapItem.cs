/*
 * Shop entry that keeps only its own iapKey and display order and hands every other value to the
 * GameIapItem with that key in GameIAPConfig. When no item has the key, each member returns a
 * fallback: an empty string, 0, type -1, IAPTag.None, null awards, "--" or false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GameShopIapItem : IGameShopIapItem {

 	IGameIapItem _internalIapItem;

	IGameIapItem internalIapItem {
		get {
			if(_internalIapItem == null)
			{
				// The result is cached only when an item is found, so a miss is retried on each
				// access. Setting iapKey after a hit does not clear the cache.
				_internalIapItem = GameIAPConfig.Instance.GetIAPItemByKey (iapKey);
			}
			return _internalIapItem;
		}
	}

	public string iapKey {
		get;
		set;
	}

	public string iapId {
		get {
			return internalIapItem != null ? internalIapItem.iapId : string.Empty;
		}
	}

	public IAPTag iapTag {
		get {
			return internalIapItem != null ? internalIapItem.iapTag : IAPTag.None;
		}
	}
	public int order {
		get;
		set;
	}
	
	public string originPriceIapKey {
		get {
			 return internalIapItem != null ? internalIapItem.originPriceIapKey : string.Empty; 
		}
	}
	
	public int type {
		get {
			// The value -1 marks a missing item, whereas a configured type with no value loads as
			// 0.
			return internalIapItem!=null ? internalIapItem.type : -1;
		}
	}
	

	public int grade {
		get {
			return internalIapItem !=null ? internalIapItem.grade : 0;
		}
	}
	
	public int gradeLevel {
		get {
			return internalIapItem!=null ?  internalIapItem.gradeLevel : 0 ;
		}
	}
	

	public float defaultPrice {
		get {
			return internalIapItem != null ? internalIapItem.defaultPrice : 0f;
		}
	}

	public string icon {
		get {
			return internalIapItem != null ? internalIapItem.icon : string.Empty;
		}
	}

	public IGameIapItem originPriceIapItem {
		get {
			return internalIapItem != null ? internalIapItem.originPriceIapItem : null;
		}
	}
	
	public string originPriceIapId{
		get {
			return internalIapItem != null ? internalIapItem.originPriceIapId : string.Empty;
		}
	}

	public string priceString {
		get {
			return internalIapItem != null ? internalIapItem.priceString : string.Empty;
		}
	}
	
	public string originPriceString {
		get {
			return internalIapItem != null ? internalIapItem.originPriceString : string.Empty;
		}
	}

	public double priceDouble {
		get {
			return internalIapItem != null ? internalIapItem.priceDouble : 0;
		}
	}

	public double originPriceDouble {
		get {
			return internalIapItem != null ? internalIapItem.originPriceDouble : 0;
		}
	}

	public List<SystemAwardItem>awardItems {
		get {
			// Callers get null here, not an empty list, when the key is unknown.
			return internalIapItem != null ? internalIapItem.awardItems : null;
		}
	}

	public string GetOffStr()
	{
		return internalIapItem != null ? internalIapItem.GetOffStr () : "--";
	}

	public bool PriceAvailable()
	{
		return internalIapItem != null && internalIapItem.PriceAvailable ();
	}

	public int GetAwardItemCount(SysteItemType itemType, object subType)
	{
		return internalIapItem != null ? internalIapItem.GetAwardItemCount (itemType , subType) : 0;
	}
}
