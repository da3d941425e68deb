/*
 * Holds level-wide colour weights and a list of drop-type entries, parsed from and saved to JSON;
 * GeneratorConfig.SetLevelColorWeight copies the colour weights into its elements. The
 * parameterless constructor leaves both lists null until Init runs.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class LevelGenerateWeightConfig
{
    public List<int> levelColorWeight;                 // 关卡色彩权重
	public List<GenerateTypeConfig> genTypeConfs;

	public LevelGenerateWeightConfig()
	{
	}

    public LevelGenerateWeightConfig(Dictionary<string, MTJSONObject> json)
    {
        Parse(json);
    }

	public void Init(bool reset = false)
	{
		if (reset) 
		{
			genTypeConfs = null;
			levelColorWeight = null;
		}

		// The list gets one zero per ElementColor name minus one, the same length
		// GeneratorElementConfig uses for its weights.
		if (null == levelColorWeight) 
		{
			levelColorWeight = new List<int>();
			int typeCount = System.Enum.GetNames(typeof(ElementColor)).Length - 1;
			for (int i = 0; i < typeCount; i++) 
			{
				levelColorWeight.Add(0);
			}
		}

		if (null == genTypeConfs) 
		{
			genTypeConfs = new List<GenerateTypeConfig>();
		}
	}

    /// <summary>
    /// Parsing starts from a reset, so colour weights not listed stay 0 and values past the list
    /// length are logged and ignored; e.g. with 6 slots and 8 JSON values the last 2 are dropped.
    /// </summary>
    public void Parse(Dictionary<string, MTJSONObject> json)
    {
        Init(true);

		if (json.ContainsKey("colorWeight"))
		{			
            List<MTJSONObject> list = json["colorWeight"].list;

			for (int i = 0; i < list.Count; ++i) 
			{
				if (i >= levelColorWeight.Count)
				{
					MTDebug.LogError("Overlow colorWeight config!");
					break;
				}
                levelColorWeight[i] = list[i].i;
			}
		}

		if(json.ContainsKey("dropController"))
		{
			List<MTJSONObject> list = json["dropController"].list;

			for(int i = 0; i < list.Count; ++i)
			{
				genTypeConfs.Add(new GenerateTypeConfig(list[i].dict));
			}
		}
    }

    public MTJSONObject GetJsonData()
    {
		MTJSONObject jo = MTJSONObject.CreateDict();

		if (null != levelColorWeight)
		{
			MTJSONObject list = MTJSONObject.CreateList();
			jo.Add("colorWeight", list);
			for (int i = 0; i < levelColorWeight.Count; i++) 
			{
                list.Add(levelColorWeight[i]);
			}
		}

		if (null != genTypeConfs) 
		{
			MTJSONObject list = MTJSONObject.CreateList ();
			jo.Add ("dropController", list);
    		for (int i = 0; i < genTypeConfs.Count; i++) 
			{
    			list.Add (genTypeConfs [i].GetJsonData ());
    		}
		}

        return jo;
    }
}
