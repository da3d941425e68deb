/*
 * Describes a generator as an id, a list of weighted element entries, loop settings and a gift
 * flag, each loaded from and saved to a JSON dictionary. GeneratorConfig builds one
 * GeneratorElementConfig per entry of the elements list and hands their serialization to them.
 * SetLevelColorWeight is called after loading when level-wide colour weights should replace the
 * weights of elements not marked custom.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class GeneratorConfig
{
	public int generatorId = -1;
	public GeneratorElementConfig[] elements = null;
	public int loopRound = 0;
	public int loopStart = 0;
    public bool isGift = false;

	public GeneratorConfig()
	{
		generatorId = -1;
		loopRound = 0;
		loopStart = 0;
        isGift = false;
	}

	/// <summary>
	/// A null dictionary or missing keys leave the defaults, and elements stays null when the key
	/// is absent.
	/// </summary>
	public GeneratorConfig(Dictionary<string, MTJSONObject> json)
	{
		generatorId = -1;
		loopRound = 0;
		loopStart = 0;
        isGift = false;
		if (null != json && json.ContainsKey("id"))
		{
			generatorId = json["id"].i;
		}

		if (null != json && json.ContainsKey("elements"))
		{
			List<MTJSONObject> list = json["elements"].list;
			elements = new GeneratorElementConfig[list.Count];
			for (int i = 0; i < list.Count; i++) 
			{
				Dictionary<string, MTJSONObject> jo = list[i].dict;
				elements[i] = new GeneratorElementConfig(jo);
			}
		}

		if (null != json && json.ContainsKey("loopRound"))
		{
			loopRound = json["loopRound"].i;
		}

		if (null != json && json.ContainsKey("loopStart"))
		{
			loopStart = json["loopStart"].i;
		}

        if (null != json && json.ContainsKey("isGift"))
        {
            isGift = json["isGift"].b;
        }
	}

    /// <summary>
    /// Each non-custom element gets its own fresh copy of the level colour weights, so editing one
    /// element's array touches neither the level list nor other elements; elements with useCustom
    /// keep their array.
    /// </summary>
    public void SetLevelColorWeight(LevelGenerateWeightConfig gLevelConfig)
    {
		if (elements != null) {
			for (int i = 0; i < elements.Length; i++) {
				GeneratorElementConfig element = elements[i];

				if (!element.useCustom) {
					element.colorWeights = new int[gLevelConfig.levelColorWeight.Count];
					for (int j = 0; j < gLevelConfig.levelColorWeight.Count; j++) {
						element.colorWeights [j] = gLevelConfig.levelColorWeight [j];
					}
				}
			}
		}
    }

	public MTJSONObject GetJsonData()
	{
		MTJSONObject jo = MTJSONObject.CreateDict();
		jo.Add("id", generatorId);

		if (null != elements)
		{
			MTJSONObject joElements = MTJSONObject.CreateList();
			jo.Add("elements", joElements);
			for (int i = 0; i < elements.Length; i++) 
			{
				joElements.Add (elements[i].GetJsonData ());
			}
		}

		// loopStart is written only together with a positive loopRound, so a loopStart saved with
		// loopRound 0 is dropped and reads back as 0.
		if (loopRound > 0) 
		{
			jo.Add ("loopRound", loopRound);
			jo.Add ("loopStart", loopStart);
		}

        if (isGift)
        {
            jo.Add("isGift", isGift);
        }

		return jo;
	}
}


public class GeneratorElementConfig
{
	public ElementType type;			// #ElementType
	public int subType = 0;			// 具体类型下的子类型 #ElementType
	public int weight;				// #ElementType下的随机范围
	public bool useCustom;			// 是否启用个性化色彩控制
	public int[] colorWeights;		// #ElementColor的个性化随机权重

	public GeneratorElementConfig(Dictionary<string, MTJSONObject> jo)
	{
		// type is read without a key check, so an entry lacking it throws from the dictionary
		// lookup; every other key is optional.
		type = (ElementType)jo["type"].i;

		if (jo.ContainsKey ("subType"))
			subType = jo ["subType"].i;

		if (jo.ContainsKey ("weight"))
			weight = jo ["weight"].i;

		if (jo.ContainsKey("useCustom"))
			useCustom = jo["useCustom"].b;
		else
			useCustom = false;

		if (jo.ContainsKey ("colorWeight")) 
		{
			List<MTJSONObject> list = jo ["colorWeight"].list;
			colorWeights = new int[list.Count];
			for (int i = 0; i < list.Count; i++) 
			{
				colorWeights [i] = list [i].i;
			}
		}
	}

	public GeneratorElementConfig()
	{
		type = ElementType.Jelly;
		weight = 1;
		useCustom = false;
		// The array length is one less than the number of ElementColor names, the same length
		// LevelGenerateWeightConfig uses for its colour weight list.
		int typeCount = System.Enum.GetNames(typeof(ElementColor)).Length - 1;
		colorWeights = new int[typeCount];
		for (int i = 0; i < typeCount; i++) 
		{
			colorWeights[i] = 0;
		}
	}

	public MTJSONObject GetJsonData()
	{
		MTJSONObject jo = MTJSONObject.CreateDict();
		jo.Add ("type", (int)type);
		jo.Add ("weight", weight);
		// subType is saved only when positive; on load a missing subType stays 0.
		if (subType > 0) 
		{
			jo.Add ("subType", subType);
		}
		jo.Add ("useCustom", useCustom);

		if (useCustom) 
		{
			bool allZero = true;
			for (int i = 0; i < colorWeights.Length; i++) 
			{
				if (colorWeights [i] != 0)
				{
					allZero = false;
					break;
				}
			}
			// When every custom weight is zero no colorWeight list is written and useCustom is
			// added again with false.
			if (allZero) 
			{
				jo.Add ("useCustom", false);
			} 
			else 
			{
				MTJSONObject joColorArray = MTJSONObject.CreateList ();
				for (int i = 0; i < colorWeights.Length; i++) 
				{
					joColorArray.Add (colorWeights [i]);
				}
				jo.Add ("colorWeight", joColorArray);
			}
		}

		return jo;
	}
}
