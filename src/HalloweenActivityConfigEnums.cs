/// <summary>The Halloween activity's tables by their part; fileNames gives each part's config name in ConfigEnum order.</summary>
public static class HalloweenActivityConfigEnums
{
	public enum ConfigEnum
	{
		CommonConfig = 0,
		Levels = 1,
		Awards = 2,
		ActivePoints = 3,
	}

	public static readonly string[] fileNames = new string[] {
		HalloweenActivityConfigEnumsFileEnum.HalloweenActivityCommonConf.ToString(),
		HalloweenActivityConfigEnumsFileEnum.HalloweenActivityLevels.ToString(),
		HalloweenActivityConfigEnumsFileEnum.HalloweenActivityAwards.ToString(),
		HalloweenActivityConfigEnumsFileEnum.HalloweenActivePoints.ToString(),
	};
}
