/*
 * Builds a level's starting setup from a seed JSON dictionary and writes it back with GetJsonData.
 * The constructor parses the grids first, feeding each grid's collections into the collection
 * config. It then parses the level colour weights before the generators, so each generator can
 * take them. All other sections are optional and stay null when their key is absent.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 配置的种子，生成一个小关的初始状态
/// </summary>
public class SeedConfig
{
	// 种子的唯一标识
	public int seedId = 0;
	// netGrid的配置列表
	public List<GridConfig> grids = null;
	// 生成器的配置列表
	public List<GeneratorConfig> generators = null;
	// 关卡颜色生成权重
	public LevelGenerateWeightConfig levelGenerator = null;
	// 鱼对象寻找目标的计算参数配置
	public FishTargetFinderConfig fishTargetFinder;
	// 鱼、喷泉、路径两两间的道具生成的参数配置
	public ItemGeneratorManagerConfig itemGeneratorManager;
	// 初始无匹配
	public InitUnmatchConfig initUnmatchConf = null;
	// 收集目标随机配置
	public CollectRandomConfig collR = null;

	/// <summary>
	/// Only grids is created here. Every optional section stays null, and GetJsonData skips those
	/// sections.
	/// </summary>
	public SeedConfig()
	{
		grids = new List<GridConfig>();
	}

	public SeedConfig(Dictionary<string, MTJSONObject> json)
	{
		// A missing id leaves seedId at 0.
		if (json.ContainsKey("id"))
		{
			seedId = json["id"].i;
		}

		collR = new CollectRandomConfig();
		// ParseJson receives the whole seed dictionary, not a sub-object. GetJsonData mirrors this
		// by writing only the collR entry of the collection config's output.
		collR.ParseJson(json);

		// 网格

		List<MTJSONObject> jsonLst = json["grids"].list;
		// The grids key is required: its absence makes the indexer throw.
		grids = new List<GridConfig>(jsonLst.Count);
		for (int i = 0; i < jsonLst.Count; ++i)
        {
            GridConfig grid = new GridConfig(jsonLst[i].dict);
            grids.Add(grid);
			// Each grid's collections go to the collection config right after the grid is parsed,
			// one call per grid in list order.
			collR.ParseConfig(grid.collections);
        }

		// 关卡颜色生成权重
		if (json.ContainsKey("levelGenerator"))
		{
			// levelGenerator has to exist before the generator loop below. Without the key it
			// stays null, and each generator then receives null.
			levelGenerator = new LevelGenerateWeightConfig(json["levelGenerator"].dict);
		}

		// 生成器
		if (json.ContainsKey("generators"))
		{
			// generators stays null when the key is absent. GetJsonData still writes an empty
			// generators list in that case.
			generators = new List<GeneratorConfig>();
			jsonLst = json["generators"].list;
			for (int i = 0; i < jsonLst.Count; i++)
			{
				GeneratorConfig gc = new GeneratorConfig(jsonLst[i].dict);
				gc.SetLevelColorWeight(levelGenerator);
				generators.Add(gc);
			}
		}

		// 鱼对象寻找目标配置
		if (json.ContainsKey("fishTargetFinder"))
		{
			fishTargetFinder = new FishTargetFinderConfig(json["fishTargetFinder"].dict);
		}

		if (json.ContainsKey("itemGeneratorManager"))
		{
			itemGeneratorManager = new ItemGeneratorManagerConfig(json["itemGeneratorManager"].dict);
		}

		if (json.ContainsKey("initUnmatch"))
		{
			// Unlike the other sections, initUnmatch receives the MTJSONObject itself rather than
			// its dictionary.
			initUnmatchConf = new InitUnmatchConfig(json["initUnmatch"]);
		}
	}

	/// <summary>
	/// 根据 gridId 获取 GridConfig
	/// </summary>
	public GridConfig GetGridConfig(int id)
	{
		// The search is linear and returns the first grid with a matching id, or null when none
		// matches.
		for (int i = 0; i < grids.Count; ++i)
		{
			GridConfig grid = grids[i];
			if (grid.id == id)
			{
				return grid;
			}
 		}
 		return null;
	}

	public void AddGridConfig(GridConfig grid)
	{
		grids.Add(grid);
	}

	/// <summary>
	/// 返回一个 Grid 的列表
	/// </summary>
	public List<string> GetGridList()
	{
		List<string> lst = new List<string>();
		for (int i = 0; i < grids.Count; ++i)
		{
			GridConfig grid = grids[i];
			// Each id becomes its decimal string, so id 3 becomes "3". Duplicate ids appear as
			// duplicate strings.
			lst.Add(grid.id+string.Empty);
 		}
 		return lst;
	}

	public MTJSONObject GetJsonData()
	{
		MTJSONObject ret = MTJSONObject.CreateDict();
		ret.Add("id", seedId);

		// 网格
		MTJSONObject gridsJson = MTJSONObject.CreateList();
		ret.Add("grids", gridsJson);
		for (int i = 0; i < grids.Count; ++i)
		{
			gridsJson.Add(grids[i].GetJsonData());
		}

		// 生成器
		MTJSONObject genJson = MTJSONObject.CreateList();
		// The generators list is always written, even when no generators were loaded, unlike the
		// optional sections below.
		ret.Add("generators", genJson);
		if (generators != null)
		{
			for (int i = 0; i < generators.Count; ++i)
			{
				genJson.Add(generators[i].GetJsonData());
			}
		}

		if (levelGenerator != null)
		{
			ret.Add("levelGenerator", levelGenerator.GetJsonData());
		}

		// 收集目标
		if (collR != null)
		{
			ret.Add("collR", collR.GetJsonData()["collR"]);
		}

		// 鱼
		if (fishTargetFinder != null)
		{
			ret.Add("fishTargetFinder", fishTargetFinder.GetJsonData());
		}

		if (itemGeneratorManager != null)
		{
			ret.Add("itemGeneratorManager", itemGeneratorManager.GetJsonData());
		}

		if (initUnmatchConf != null)
		{
			ret.Add("initUnmatch", initUnmatchConf.GetJsonData());
		}

		return ret;
	}
}
