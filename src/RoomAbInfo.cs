using System.Collections.Generic;

/// <summary>
/// The asset bundles that rooms and maps need besides their own: AB_ALL_NESSARY_NAMES by map entrance
/// (every key must be a map of AreaConfig.mapEntrance), CHARACTER_MODEL_NAMES by character (lower case)
/// to its model bundle, roomAbs by room id. This build ships no bundles, so the lists hold only the
/// rooms that the code looks up, with nothing to fetch.
/// </summary>
public static class RoomAbInfo
{
	public static readonly Dictionary<string, string[]> AB_ALL_NESSARY_NAMES = new Dictionary<string, string[]>();

	public static readonly Dictionary<string, string> CHARACTER_MODEL_NAMES = new Dictionary<string, string>();

	public static readonly Dictionary<string, string[]> roomAbs = new Dictionary<string, string[]>
	{
		{ "IMEntrance", new string[0] },
	};
}
