/*
 * Lazily created singleton wish-tree config whose only change from WishingTreeConfig is the table
 * it reads, named by ConfFileName.
 */
using UnityEngine;
using QuabeRex.Utils;

public class HouseWishTreeConfig : WishingTreeConfig {
	private static HouseWishTreeConfig _instance;
	public HouseWishTreeConfig()
	{
	}
	public static HouseWishTreeConfig Current
	{
		get
		{
			if (_instance == null)
			{
				_instance = new HouseWishTreeConfig();
			}
			return _instance;
		}
	}
	
	public override string ConfFileName()
	{
		return WishingTreeEnums.fileNames[(int)WishingTreeEnums.ConfigEnum.HouseWishTree];
	}
}
