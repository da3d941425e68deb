/*
 * A generator holds its conditions sorted from highest priority to lowest and asks them in that
 * order for a prototype. Setup must run first because it fills the per-condition active flags.
 * GenerateElementPrototype returns the first non-null result from an active condition that is met,
 * or null when none gives one. OnDestroy passes on to every condition so they can drop their event
 * bindings.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemGenerator
{
    #region priorities
    /// <summary>
    /// A higher value is asked earlier, so red carpet rolls (600) come before round based (400) and
    /// default (100).
    /// </summary>
    public const int CON_DEFAULT = 100;
    public const int CON_ITEM_ELIM = 300;
    public const int CON_ROUND_BASED = 400;
    public const int CON_ITEM_KEEP = 450;
    public const int CON_ITEM_QUEUE = 500;
    public const int CON_RED_CARPET_ROLLS = 600;
    #endregion
    int _gid;
    GeneratorStatistic statistic = new GeneratorStatistic();
    List<IGenerateCondition> generateConditions;
    public bool cupIsUnlimited;
    public GenerateConditionDefault conditionDefault;
    List<bool> conditionActive;

    public ItemGenerator(List<IGenerateCondition> geneCondtions, int gid)
    {
        generateConditions = geneCondtions;
		_gid = gid;
        // sort condition by priority: Highest at the beginning
        for (int i = 1; i < generateConditions.Count; ++i)
        {
            int j = i;
            while (j > 0 && generateConditions[j].GetPriority() > generateConditions[j-1].GetPriority())
            {
                IGenerateCondition temp = generateConditions[j];
                generateConditions[j] = generateConditions[j - 1];
                generateConditions[j - 1] = temp;
                j--;
            }
        }

        // All flags start false, so nothing generates until Setup runs.
        conditionActive = new List<bool>();
        for (int i = 0; i < geneCondtions.Count; ++i)
            conditionActive.Add(false);

        // Keeps the first default condition in sorted order, or null if there is none.
        for (int i = 0; i < generateConditions.Count; ++i)
        {
            if (generateConditions[i] is GenerateConditionDefault)
            {
                conditionDefault = generateConditions[i] as GenerateConditionDefault;
                break;
            }
        }
    }
	
	public int ID
	{
		get { return _gid; }
	}

    public void OnDestroy()
    {
        for (int i = 0; i < generateConditions.Count; ++i)
        {
            generateConditions[i].OnDestroy();
        }
    }

    public ElementPrototype GenerateElementPrototype(GridPosition pos)
    {
        for (int i = 0; i < generateConditions.Count; ++i)
        {
            IGenerateCondition condition = generateConditions[i];
            if (conditionActive[i] && condition.IsConditionMet())
            {
                ElementPrototype prototype = condition.GenerateElementPrototype(pos);
                // A null result falls through to the next lower-priority condition.
                if (prototype != null)
                    return prototype;
            }
        }
        
        return null;
    }

    public void Setup(bool basedOnSwap, bool startDone)
    {
        for (int i = 0; i < generateConditions.Count; ++i)
        {
            IGenerateCondition condition = generateConditions[i];
            bool active = condition.Setup(startDone, basedOnSwap);
            // A condition's activity is recomputed at each Setup.
            conditionActive[i] = active;
        }
    }

    public bool HasKeepGenerateCondition()
    {
        for (int i = 0; i < generateConditions.Count; ++i)
        {
            if (generateConditions[i] is GenerateConditionKeep)
                return true;
        }
        return false;
    }

    public override string ToString()
    {
        string str = "ItemGenerator:\n";
        for (int i = 0; i < generateConditions.Count; ++i)
        {
            str += (generateConditions[i].ToString() + "  ");
        }
        return str;
    }
}
