/*
 * Routes element spawning to item generators chosen by ID, or to one common generator once that is
 * enabled, and counts each prototype the ID-based generators produce. Every loop over the
 * generator list starts at index 1, so slot 0 is never set up, torn down or listed. The class also
 * gathers which jelly colors and cups are exempt from counting, across the generators actually
 * placed on the grid. It passes setup and teardown on to the counter, the generators and the
 * multi-drop mode.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// 管理其下itemGenerators中每一个拥有自己条件的ItemGenerator
/// 所有在该类下注册的元素都会被统计，方便在没有公共生成器时通过条件查询可能性更高的元素
/// </summary>
public class ItemGeneratorManager
{
    /// <summary>
    /// 全局强制设定cup不会记数。
    /// </summary>
    public bool cupIsUnlimited ;

    /// <summary>
    /// 全局强制设定的不可计数的果冻集合。如果果冻存在于该集合里则不会被计数。
    /// </summary>
    public HashSet<ElementColor> countUnlimitedJelly = new HashSet<ElementColor>();

	private List<ItemGenerator> itemGenerators;
	private WeightedItems weightedItems;
	private ItemGenerateCounter itemCounter;
	private CommonItemGenerator commonGenerator;
	private HashSet<int> generatorIDwithKeepCondition;
	public MultiDropMode multiDropMode;



    /// <param name="generators">itemGenerators是IDList</param>
    public
		ItemGeneratorManager(List<ItemGenerator> generators, WeightedItems wItems, ItemGenerateCounter counter, MultiDropMode mDropMode)
	{
		itemGenerators = generators;
		itemCounter = counter;
		multiDropMode = mDropMode;
		weightedItems = wItems;
		commonGenerator = null;
		generatorIDwithKeepCondition = new HashSet<int>();
		for (int i = 1; i < itemGenerators.Count; ++i)
		{
			if(itemGenerators[i].HasKeepGenerateCondition())
			{
				generatorIDwithKeepCondition.Add(itemGenerators[i].ID);
			}
		}
	}

	public CommonItemGenerator CommonGenerator{
		get {
			return commonGenerator;
		}
	}

    /// <summary>
    /// 初始化无限元素，需要传入grid
    /// </summary>
    public void InitUnlimiteJelly(GridModel grid)
    {
        // Collects the IDs of generators on available cells; only these add unlimited colors
        // below.
        HashSet<int> genIds = new HashSet<int>();
        //搜集使用到的generator
        for (int c = 0; c < grid.rowSpan; ++c)
        {
            for (int k = 0; k < grid.colSpan; ++k)
            {
                CellModel cell = grid.cells[c][k];
                if (cell != null && cell.available && cell.HasGenerator())
                {
                    genIds.Add(cell.generatorId);
                }
            }
        }

        for (int c = 1; c < itemGenerators.Count; ++c)
        {
            //暂时不支持只生成数量有限  也不支持数量有限的果冻
            if (genIds.Contains(itemGenerators[c].ID) && itemGenerators[c].conditionDefault != null)
            {
                foreach(var elementColor in itemGenerators[c].conditionDefault.countUnlimitedJelly)
                {
                    countUnlimitedJelly.Add(elementColor);
                }
                // Accumulated with OR: one used generator with unlimited cups makes cups unlimited
                // for all, and nothing here sets it back to false.
                cupIsUnlimited |= itemGenerators[c].cupIsUnlimited;
            }
        }
    }

    public ElementModel GenerateElementModel(int generatorId, GridPosition pos)
	{
		// Once enabled, the common generator overrides every cell's generator ID, and its results
		// skip itemCounter.
		if (commonGenerator != null)
		{
			ElementModel result = commonGenerator.GenerateElementModel();
			result.SetPosition(pos.row, pos.col);
			return result;
		}

		// An ID past the end of the list is logged and yields null. A valid generator that returns
		// no prototype also yields null, without a log.
		if (generatorId < itemGenerators.Count)
		{
			ElementPrototype ep = itemGenerators[generatorId].GenerateElementPrototype(pos);
            if (ep != null)
            {
                itemCounter.CountEP(ep);
                // A new model is built from the shared prototype's type, subtype, color and HP;
                // the remaining arguments are fixed.
                ElementModel result = new ElementModel(ep.Type, ep.SubType, ep.Color, ep.Hp, 1, 1, ElementColor.None, ElementColor.None, 0, 0, QuabeRex.Utils.Direction.None);
                result.SetPosition(pos.row, pos.col);
                return result;
            }
		}
		else
		{
			MTDebug.LogError("Cant find Generator with ID:" + generatorId);
		}
		return null;
	}

	public void EnableCommonGenerator()
	{
		// Only the first call creates the generator from the shared colors; later calls keep it.
		if (commonGenerator == null)
		{
			commonGenerator = new CommonItemGenerator(weightedItems.SharedColors);
		}
	}	

	public Dictionary<ElementColor, int> GetAvailableElementColors()
	{
		return weightedItems.GetJellyColorWeights();
	}

	public Dictionary<ElementColor, ElementColorPairWeight> GetAvailableElementColorsWithMarkedJelly()
	{
		return weightedItems.GetJellyColorWeightsWithMarkedJelly();
	}

	public void Setup(bool basedOnSwap, bool startDone)
	{
		itemCounter.Setup(basedOnSwap);
		for (int gid = 1; gid < itemGenerators.Count; ++gid)
		{
			itemGenerators[gid].Setup(basedOnSwap, startDone);
		}
	}

	public void OnDestroy()
	{
		if(multiDropMode != null)
		{
			multiDropMode.OnDestroy();
		}
		for (int gid = 1; gid < itemGenerators.Count; ++gid)
		{
			itemGenerators[gid].OnDestroy();
		}
	}

	/// <summary>
	/// The IDs checked here were gathered once, in the constructor, from generators 1 onward.
	/// </summary>
	public bool IsGeneratorIdHasKeepCondition(int id)
	{
		return generatorIDwithKeepCondition.Contains(id);
	}

	public string GetGeneratorsInfo()
	{
		StringBuilder infos = new StringBuilder();
		for (int gid = 1; gid < itemGenerators.Count; ++gid)
		{
			infos.Append(gid + ":");
            // A generator with no default weights gets only its "id:" prefix and no line break, so
            // the next entry continues on the same line.
            if (itemGenerators[gid] != null && itemGenerators[gid].conditionDefault != null && itemGenerators[gid].conditionDefault.selfElementWeights != null)
            {
                foreach (var itemWeight in itemGenerators[gid].conditionDefault.selfElementWeights)
                {
                    infos.Append(string.Format("{0}-{1}-{2}:{3} ", itemWeight.Key.Type, itemWeight.Key.SubType, itemWeight.Key.Color, itemWeight.Value));
                }
                infos.AppendLine();
            }
		}
		return infos.ToString();
	}
}
