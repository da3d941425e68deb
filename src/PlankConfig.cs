/*
 * Holds one plank's settings as plain public fields and converts them to and from a JSON
 * dictionary. The dictionary constructor and GetJsonData use the same seven key constants, so data
 * written by one can be read back by the other.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 木板配置信息（消除才有）
/// </summary>
public class PlankConfig
{
	private const string JSON_KEY_INDEX = "index";
	private const string JSON_KEY_CAPACITY = "capacity";
	private const string JSON_KEY_ROWSPAN = "rowSpan";
	private const string JSON_KEY_COLSPAN = "colSpan";
	private const string JSON_KEY_TARGET_TYPE = "targetType";
	private const string JSON_KEY_TARGET_SUBTYPE = "targetSubType";
	private const string JSON_KEY_TARGET_COLOR = "targetColor";

	public int Index;
	/// <summary>
	/// The 2 x 2 span, Jelly target and Red colour are defaults for the parameterless constructor
	/// only. The JSON constructor overwrites every field.
	/// </summary>
	public int RowSpan = 2;
	public int ColSpan = 2;
	public ElementType TargetType = ElementType.Jelly;
	public int TargetSubType;
	public ElementColor TargetColor = ElementColor.Red;
	public int Capacity;

	public PlankConfig()
	{
	}

	public PlankConfig(Dictionary<string, MTJSONObject> json)
	{
		// Each key is read with the dictionary indexer, so a missing key throws
		// KeyNotFoundException. Integer values are cast straight to the enums without any range
		// check.
		Index = json[JSON_KEY_INDEX].i;
		Capacity = json[JSON_KEY_CAPACITY].i;
		RowSpan = json[JSON_KEY_ROWSPAN].i;
		ColSpan = json[JSON_KEY_COLSPAN].i;
		TargetType = (ElementType)json[JSON_KEY_TARGET_TYPE].i;
		TargetSubType = json[JSON_KEY_TARGET_SUBTYPE].i;
		TargetColor = (ElementColor)json[JSON_KEY_TARGET_COLOR].i;
	}

	public MTJSONObject GetJsonData()
	{
		MTJSONObject data = MTJSONObject.CreateDict();
		data.Add(JSON_KEY_INDEX, Index);
		data.Add(JSON_KEY_CAPACITY, Capacity);
		data.Add(JSON_KEY_ROWSPAN, RowSpan);
		data.Add(JSON_KEY_COLSPAN, ColSpan);
		// Enums are stored as their integer values, which matches the casts in the JSON
		// constructor.
		data.Add(JSON_KEY_TARGET_TYPE, (int)TargetType);
		data.Add(JSON_KEY_TARGET_SUBTYPE, TargetSubType);
		data.Add(JSON_KEY_TARGET_COLOR, (int)TargetColor);

		return data;
	}
}
