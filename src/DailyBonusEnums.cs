/// <summary>
/// The daily bonus tables by their part: the fixed first days, then the days that repeat; fileNames
/// gives each part's config name in ConfigEnum order.
/// </summary>
public static class DailyBonusEnums
{
	public enum ConfigEnum
	{
		FixedBonus = 0,
		CycleBonus = 1,
	}

	public static readonly string[] fileNames = new string[] {
		DailyBonusEnumsFileEnum.DailyBonusFixed.ToString(),
		DailyBonusEnumsFileEnum.DailyBonusCycle.ToString(),
	};
}
