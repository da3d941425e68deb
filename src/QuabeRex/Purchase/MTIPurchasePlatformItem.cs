/*
 * Plain data holders for purchase platform settings: a flag, a version number and a string-keyed
 * item dictionary, each item carrying a key, default price and type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Purchase
{
    public class MTIPurchasePlatformItem
	{
		public string key;
		public float defautPrice;
		public MTIPurchasePlatformItemType type;
		
		public MTIPurchasePlatformItem(string key_, float defaultPrice_, MTIPurchasePlatformItemType type_)
		{
			this.key = key_;
			this.defautPrice = defaultPrice_;
			this.type = type_;
		}
	}
	
	public class MTIPurchasePlatformInfo
	{
		public bool debugInfo;
		public int version;
		/// <summary>
		/// Starts empty on each instance, so items can be added without a null check.
		/// </summary>
		public Dictionary <string, MTIPurchasePlatformItem> items = new Dictionary <string, MTIPurchasePlatformItem> ();
	}
}
