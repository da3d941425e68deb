/// <summary>The wishing tree tables of the House, the Island and Downtown; fileNames gives each one's config name in ConfigEnum order.</summary>
public static class WishingTreeEnums
{
	public enum ConfigEnum
	{
		HouseWishTree = 0,
		IslandWishTree = 1,
		DowntownWishTree = 2,
	}

	public static readonly string[] fileNames = new string[] {
		"WishingTreeConf",
		"IslandWishingTreeConf",
		"DowntownWishingTreeConf",
	};
}
