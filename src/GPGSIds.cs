/// <summary>
/// Holds seventeen achievement identifier strings as compile-time constants, one for each named
/// achievement. Because they are const, not static readonly, each value is copied into every
/// assembly that reads it when that assembly is compiled. Changing a value therefore means
/// rebuilding those callers as well. The identifiers are kept together as one fixed set.
/// </summary>
public static class GPGSIds
{
	public const string achievement_the_fancy_box = "ACHIEVEMENT_ID_PLACEHOLDER_01";
	public const string achievement_double_rainbow = "ACHIEVEMENT_ID_PLACEHOLDER_02";
	public const string achievement_suit_of_armor = "ACHIEVEMENT_ID_PLACEHOLDER_03";
	public const string achievement_hidden_love_letter = "ACHIEVEMENT_ID_PLACEHOLDER_04";
	public const string achievement_couch_hunter = "ACHIEVEMENT_ID_PLACEHOLDER_05";
	public const string achievement_renovator = "ACHIEVEMENT_ID_PLACEHOLDER_06";
	public const string achievement_shifty_painting = "ACHIEVEMENT_ID_PLACEHOLDER_07";
	public const string achievement_youve_got_mail = "ACHIEVEMENT_ID_PLACEHOLDER_08";
	public const string achievement_busted = "ACHIEVEMENT_ID_PLACEHOLDER_09";
	public const string achievement_wish_tree = "ACHIEVEMENT_ID_PLACEHOLDER_10";
	public const string achievement_redecorate = "ACHIEVEMENT_ID_PLACEHOLDER_11";
	public const string achievement_popularity = "ACHIEVEMENT_ID_PLACEHOLDER_12";
	public const string achievement_fountain_of_joy = "ACHIEVEMENT_ID_PLACEHOLDER_13";
	public const string achievement_name_your_cat = "ACHIEVEMENT_ID_PLACEHOLDER_14";
	public const string achievement_fix_the_door = "ACHIEVEMENT_ID_PLACEHOLDER_15";
	public const string achievement_cat_bath = "ACHIEVEMENT_ID_PLACEHOLDER_16";
	public const string achievement_secret_lab = "ACHIEVEMENT_ID_PLACEHOLDER_17";
}
