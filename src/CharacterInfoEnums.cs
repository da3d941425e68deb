/// <summary>The character info tables; fileNames gives each one's config name (CharacterInfoEnumsFileEnum).</summary>
public static class CharacterInfoEnums
{
	public static readonly string[] fileNames = new string[] {
		CharacterInfoEnumsFileEnum.CharacterInfo.ToString(),
		CharacterInfoEnumsFileEnum.FunFacts.ToString(),
	};
}
