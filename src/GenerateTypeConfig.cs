/*
 * Holds an element type and a maxIn count, read from a JSON dictionary and written back under the
 * keys type and maxIn.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class GenerateTypeConfig
{
	public ElementType type;
	public int maxIn;

	public GenerateTypeConfig()
	{
		type = ElementType.Jelly;
		maxIn = 0;
	}

	/// <summary>
	/// Missing keys leave the fields at their zero values, so type here is not Jelly as in the
	/// parameterless constructor.
	/// </summary>
	public GenerateTypeConfig(Dictionary<string, MTJSONObject> jo)
	{
		if (jo.ContainsKey ("type"))
			type = (ElementType)jo ["type"].i;

		if (jo.ContainsKey ("maxIn")) 
		{
			maxIn = jo ["maxIn"].i;
		}
	}

	public MTJSONObject GetJsonData()
	{
		MTJSONObject jo = MTJSONObject.CreateDict();
		jo.Add ("type", (int)type);
		jo.Add ("maxIn", maxIn);
		return jo;
	}

	public void UpdateJsonData(MTJSONObject jo)
	{
		jo.Set ("type", (int)type, true);
		jo.Set ("maxIn", maxIn, true);
	}
}
