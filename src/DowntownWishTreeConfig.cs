/// <summary>The wishing tree of the Downtown map: the shared tier layout, read from its own table.</summary>
public class DowntownWishTreeConfig : WishingTreeConfig
{
	private static DowntownWishTreeConfig _instance;

	public static DowntownWishTreeConfig Current
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DowntownWishTreeConfig();
			}
			return _instance;
		}
	}

	public override string ConfFileName()
	{
		return WishingTreeEnums.fileNames[(int)WishingTreeEnums.ConfigEnum.DowntownWishTree];
	}
}
