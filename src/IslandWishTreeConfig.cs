/*
 * Supplies a lazily created shared wishing-tree config that reads its data from the second entry
 * of WishingTreeEnums.fileNames.
 */
using UnityEngine;
using QuabeRex.Utils;

public class IslandWishTreeConfig : WishingTreeConfig  {
	private static IslandWishTreeConfig _instance;

    public IslandWishTreeConfig(){}

	public static IslandWishTreeConfig Current
	{
		get
		{
			if( _instance == null ){
				_instance = new IslandWishTreeConfig();
			}
			return _instance;
		}
	}
	
	public override string ConfFileName () {
		return WishingTreeEnums.fileNames[1];
	}
}
