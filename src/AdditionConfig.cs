/*
 * Holds one addition's type, hit points and cell span; it is built from JSON or as an empty None
 * entry, and type and hp can be written back out as JSON.
 */
using System.Collections.Generic;

using QuabeRex.Utils;

public class AdditionConfig
{

	public AdditionType type;
	public int hp;	//血量，有血量的障碍往往能多次消除，0表示不需要消除
    public int rowSpan = 1;     //占几行
    public int colSpan = 1;     //占几列

	public AdditionConfig()
	{
		type = AdditionType.None;
		hp = 0;
	}

	/// <summary>
	/// type is required and cast from an int. hp becomes 1 when absent, unlike the 0 set by the
	/// parameterless constructor, and both spans stay 1 unless given.
	/// </summary>
	public AdditionConfig(Dictionary<string, MTJSONObject> json)
	{
		type = (AdditionType) json["type"].i;
        if (json.ContainsKey("hp"))
        {
            hp = json["hp"].i;
        }
        else
        {
            hp = 1;
        }
        if (json.ContainsKey("rowSpan"))
        {
            rowSpan = json["rowSpan"].i;
        }
        if (json.ContainsKey("colSpan"))
        {
            colSpan = json["colSpan"].i;
        }
    }

    /// <summary>
    /// Only type and hp are written, so reading this JSON back sets both spans to 1.
    /// </summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("type", (int)type);
        json.Add("hp", hp);
        return json;
    }
}
