/*
 * Describes one level target as an item type, a subtype, a count and a color. Parse reads either a
 * flat form with a type field or a nested form keyed by item kind. GetJsonData and UpdateJsonDate
 * write the flat form back, and GetResourceURL turns the target into a resource key.
 */
using QuabeRex.Utils;
using System.Collections.Generic;

public class TargetConfig
{
	public ItemType type;
	public int subType;
	public int num;
	public ElementColor color;
	public TargetConfig() {
		Reset();
	}

	/// <summary>
	/// Copies all four fields from config, which must not be null.
	/// </summary>
	public TargetConfig(TargetConfig config) {
		type = config.type;
		subType = config.subType;
		num = config.num;
		color = config.color;
	}
	
	public TargetConfig(ItemType type, int subType, int num, ElementColor color = ElementColor.None)
	{
		this.type = type;
		this.subType = subType;
		this.num = num;
		this.color = color;
	}

	public TargetConfig(MTJSONObject json) {
		Parse(json, this);
	}

	/// <summary>
	/// Fills the given config after resetting it, or a new one, so fields absent from the JSON keep
	/// their reset values.
	/// </summary>
	public static TargetConfig Parse(MTJSONObject json, TargetConfig config = null) {
		if (config == null) {
			config = new TargetConfig();
		} else {
			config.Reset();
		}
		if (json["type"] != null) {
			config.type = (ItemType)json["type"].i;
			config.subType = json.GetInt("subType", 0);
			config.color = (ElementColor)json.GetInt("color", 0);
			config.num = json.GetInt("num", 0);
		} else {
			// Nested form: the first present key among element, addition, obstacle, collection and
			// Jam decides the type, and the count comes from weight instead of num.
			if (json["element"] != null) {
				Dictionary<string, MTJSONObject> data = json["element"].dict;
				// An element flagged as bubble becomes obstacle subtype 2 and keeps no color.
				if (data.ContainsKey("bubble") && data["bubble"].b)
				{
					config.type = ItemType.Obstacle;
					config.subType = 2;
				}
				else
				{
					config.type = ItemType.Element;
					config.subType = data["type"].i;
					config.color = (ElementColor)data["color"].i;
				}
			} else if (json["addition"] != null) {
				config.type = ItemType.Addition;
				Dictionary<string, MTJSONObject> data = json["addition"].dict;
				config.subType = data["type"].i;
			} else if (json["obstacle"] != null) {
				config.type = ItemType.Obstacle;
				Dictionary<string, MTJSONObject> data = json["obstacle"].dict;
				config.subType = data["type"].i;
			} else if (json["collection"] != null) {
				config.type = ItemType.Collection;
				Dictionary<string, MTJSONObject> data = json["collection"].dict;
				config.subType = data["type"].i;
			} else if (json["Jam"] != null) {
				config.type = ItemType.Jam;
			}
			// Runs even when no key matched, leaving type None with only a count.
			config.num = json.GetInt("weight", 0);
		}
		return config;
	}

	public void Reset() {
		type = ItemType.None;
		subType = 0;
		color = ElementColor.None;
		num = 0;
	}

	public MTJSONObject GetJsonData() {
		MTJSONObject jsonData = MTJSONObject.CreateDict();
		UpdateJsonDate(jsonData);
		return jsonData;
	}

	public void UpdateJsonDate(MTJSONObject json) {
		json.Set("type", (int)type, true);
		json.Set("subType", subType, true);
		json.Set("color", (int)color, true);
		// A zero or negative count removes num, so Parse reads it back as 0.
		if (num > 0)
		{
			json.Set("num", num, true);
		}
		else
		{
			json.Remove("num");
		}
	}

	/// <summary>
	/// Returns an empty string for types not listed here, such as None.
	/// </summary>
	public string GetResourceURL()
	{
		string key = string.Empty;
		if (type == ItemType.Element)
		{
			if(subType == 1)
			{
				// Example: an element with subtype 1 and color value 3 gives brick3.
				key = "brick" + (int)color;
			}
			else if (subType == 38)
			{
				key = "brick_marked";
			}
			else if (subType == 105)
			{
				key = "FlyMob" + (int)color;
			}
			else if (subType == 101)
			{
				key = "Gift_" + (int)color;
			}
			else if (subType == 3)
			{
				key = "Cake";
			}
			else
			{
				// Other element subtypes use the ElementType name for that number.
				key = ((ElementType)subType).ToString();
			}
		}
		else if (type == ItemType.Addition)
		{
			key = ((AdditionType)subType).ToString();
		}
		else if (type == ItemType.Obstacle)
		{
			key = ((ObstacleType)subType).ToString();
		}
		else if (type == ItemType.Collection)
		{
			if(subType == 3)
			{
				key = "Mice";
			}
			else if (subType == 4)
			{
				key = "Antique";
			}
			else
			{
				key = "Toy";
			}
		}
		else if (type == ItemType.Jam)
		{
			key = "Jam";
		}
		else if (type == ItemType.Plank)
		{
			key = "Plank";
		}
		return key;
	}
}
