/*
 * Recolours a level configuration held as a JSON dictionary by applying up to eight colour-swap
 * rules. Init fills eight paired slots in oriColors and newColors with None. CreateReplaceInfo
 * turns each pair with both colours set into a ReplaceColorInfo rule, and ReplaceSeedConf then
 * rewrites the data in place. It recolours grid-cell and target elements, then strips the marker
 * it added while recolouring, and it swaps colour weights in level and element generators so that
 * weights follow their colours. CreateReplaceInfo must run before ReplaceSeedConf because every
 * lookup reads replaceInfos.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class ReplaceElementColor : MonoBehaviour {

    [HideInInspector]
    public int startLv;
    [HideInInspector]
    public int endLv;
    [HideInInspector]
    public List<ElementColor> oriColors;
    [HideInInspector]
    public List<ElementColor> newColors;
    [HideInInspector]
    private List<ReplaceColorInfo> replaceInfos;

    public void Init()
    {
        // Slot i of oriColors pairs with slot i of newColors. CreateReplaceInfo reads exactly
        // eight slots of each, so both lists need at least eight entries.
        oriColors = new List<ElementColor>();
        newColors = new List<ElementColor>();
        for (int i = 0; i < 8; i++)
        {
            oriColors.Add(ElementColor.None);
            newColors.Add(ElementColor.None);
        }
    }
    public void CreateReplaceInfo()
    {
        replaceInfos = new List<ReplaceColorInfo>();
        for (int i = 0; i < 8; i++)
        {
            // A pair with either side left as None adds no rule. If two rules share an original
            // colour, getReplaceColor uses the earlier one.
            if (oriColors[i] != ElementColor.None && newColors[i] != ElementColor.None)
            {
                replaceInfos.Add(new ReplaceColorInfo(oriColors[i], newColors[i]));
            }
        }
    }

    public void ReplaceSeedConf(Dictionary<string, MTJSONObject> seeds)
    {
        // Each traversal runs twice. The first pass recolours and marks elements, and the second
        // removes every markedReplaceColor key the first added, so none is left in the output.
        // Targets come from a top-level "targets" key of the same dictionary.
        tranverseJson_cell(seeds, true);
        tranverseJson_cell(seeds, false);

        tranverseJson_target(seeds, true);
        tranverseJson_target(seeds, false);
        tranverseJson_generator(seeds);
    }

    //replace == true: 替换颜色  replaceclor == false: 清除替换标记
    private void tranverseJson_cell(Dictionary<string, MTJSONObject> seeds, bool replace)
    {
        if (seeds.ContainsKey("seeds"))
        {
            List<MTJSONObject> seedsLists = seeds["seeds"].list;
            for (int i = 0; i < seedsLists.Count; i++)
            {
                Dictionary<string, MTJSONObject> seedsDice = seedsLists[i].dict;
                if (seedsDice.ContainsKey("grids"))
                {
                    List<MTJSONObject> grids = seedsDice["grids"].list;
                    for (int j = 0; j < grids.Count; j++)
                    {
                        if (grids[j].dict.ContainsKey("cells"))
                        {
                            List<MTJSONObject> cells = grids[j].dict["cells"].list;
                            for (int k = 0; k < cells.Count; k++)
                            {
                                // Empty grid positions appear as null or JSON-null entries and are
                                // skipped.
                                if (cells[k] == null || cells[k].isNull)
                                    continue;
                                Dictionary<string, MTJSONObject> cellDict = cells[k].dict;
                                if (cellDict.ContainsKey("element"))
                                {
                                    Dictionary<string, MTJSONObject> elementDict = cellDict["element"].dict;
                                    if (replace)
                                    {
                                        replaceElementColor(elementDict);
                                    }
                                    else
                                    {
                                        resetElementFlag(elementDict);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        Debug.Log(MTJSON.Serialize(seeds, true));
    }

    private void tranverseJson_target(Dictionary<string, MTJSONObject> targets, bool replace)
    {
        if (targets.ContainsKey("targets"))
        {
            List<MTJSONObject> targetList = targets["targets"].list;
            for (int i = 0; i < targetList.Count; i++)
            {
                Dictionary<string, MTJSONObject> target = targetList[i].dict;

                if (target.ContainsKey("element"))
                {
                    Dictionary<string, MTJSONObject> elementDict = target["element"].dict;

                    if (replace)
                    {
                        replaceElementColor(elementDict);
                    }
                    else
                    {
                        resetElementFlag(elementDict);
                    }
                }
            }
        }
    }

    private void tranverseJson_generator(Dictionary<string, MTJSONObject> seeds)
    {
        if (seeds.ContainsKey("seeds"))
        {
            List<MTJSONObject> seedsLists = seeds["seeds"].list;
            for (int i = 0; i < seedsLists.Count; i++)
            {
                Dictionary<string, MTJSONObject> seedsDice = seedsLists[i].dict;
                if (seedsDice.ContainsKey("levelGenerator"))
                {
                    if (seedsDice["levelGenerator"].dict.ContainsKey("colorWeight"))
                    {
                        // Index j of colorWeight holds the weight for colour j+1. The new colour's
                        // slot is therefore newcolor - 1, and it must fall inside the list.
                        List<MTJSONObject> lg_colorW = seedsDice["levelGenerator"].dict["colorWeight"].list;
                        List<int> lgOriWeights = new List<int>();
                        for (int n = 0; n < lg_colorW.Count; n++)
                            lgOriWeights.Add(lg_colorW[n].i);
                        // With weights [10,20,30] and the single rule 1→3, colour 1 is not a
                        // target at j=0, so slot 0 gets 30 and slot 2 gets 10, giving [30,20,10].
                        // With the rules 1→2 and 2→1, both colours are targets, so only the target
                        // slots are written, giving [20,10,30].
                        for (int j = 0; j < lg_colorW.Count; j++)
                        {
                            int oldcolor = j + 1;
                            int newcolor = getReplaceColor(oldcolor);
                            if (newcolor > -1)
                            {
                                int oldWeight = lgOriWeights[j];
                                // Swaps the two weights rather than moving one, so each colour
                                // keeps a weight. Weights are read from the original values, and a
                                // slot that some rule targets only takes its rule's weight.
                                if (!isReplaceTarget(oldcolor))
                                    lg_colorW[j] = new MTJSONObject(lgOriWeights[newcolor - 1]);
                                lg_colorW[newcolor - 1] = new MTJSONObject(oldWeight);
                            }
                        }
                    }
                }
                // Logs each seed after its level-generator weights are swapped and before its
                // generators are processed.
                Debug.Log(MTJSON.Serialize(seedsDice, true));

                if (seedsDice.ContainsKey("generators"))
                {
                    List<MTJSONObject> generators = seedsDice["generators"].list;
                    for (int j = 0; j < generators.Count; j++)
                    {
                        // Every generator entry must have an "elements" list. Each element's
                        // colour weights are swapped the same way as the level generator's.
                        List<MTJSONObject> element = generators[j].dict["elements"].list;
                        for (int k = 0; k < element.Count; k++)
                        {
                            if (element[k].dict.ContainsKey("colorWeight"))
                            {
                                List<MTJSONObject> lg2_colorW = element[k].dict["colorWeight"].list;
                                List<int> lg2OriWeights = new List<int>();
                                for (int n = 0; n < lg2_colorW.Count; n++)
                                    lg2OriWeights.Add(lg2_colorW[n].i);
                                for (int m = 0; m < lg2_colorW.Count; m++)
                                {
                                    int oldcolor = m + 1;
                                    int newcolor = getReplaceColor(oldcolor);
                                    if (newcolor > -1)
                                    {
                                        int oldWeight = lg2OriWeights[m];
                                        if (!isReplaceTarget(oldcolor))
                                            lg2_colorW[m] = new MTJSONObject(lg2OriWeights[newcolor - 1]);
                                        lg2_colorW[newcolor - 1] = new MTJSONObject(oldWeight);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void replaceElementColor(Dictionary<string, MTJSONObject> element)
    {
        // The marker stops an element already recoloured in this pass from being recoloured again
        // if it is reached a second time. An element with no matching rule keeps its colour and
        // gets no marker.
        if (element.ContainsKey("color") && !element.ContainsKey("markedReplaceColor"))
        {
            int color = element["color"].i;
            int replaceColor = getReplaceColor(color);
            if (replaceColor > -1)
            {
                element["color"] = new MTJSONObject(replaceColor);
                element.Add("markedReplaceColor", new MTJSONObject(1));
            }
        }
    }

    /// <summary>
    /// Returns true when color is the new colour of some rule, found by looking up that rule's
    /// original colour through getReplaceColor. The weight swap uses this so that a slot another
    /// rule writes to is not also overwritten by this colour's own rule.
    /// </summary>
    private bool isReplaceTarget(int color)
    {
        for (int i = 0; i < replaceInfos.Count; i++)
        {
            if (getReplaceColor((int)replaceInfos[i].originalColor) == color)
                return true;
        }
        return false;
    }

    private void resetElementFlag(Dictionary<string, MTJSONObject> element)
    {
        if (element.ContainsKey("markedReplaceColor"))
        {
            element.Remove("markedReplaceColor");
        }
    }

    /// <summary>
    /// Returns the new colour of the first rule whose original colour matches, or -1 when none
    /// does, and callers test for &gt; -1. Rules apply once and are not chained: with 1→2 and 2→3,
    /// colour 1 becomes 2, not 3.
    /// </summary>
    private int getReplaceColor(int color)
    {
        for (int i = 0; i < replaceInfos.Count; i++)
        {
            if (color == (int)replaceInfos[i].originalColor)
            {
                return (int)replaceInfos[i].newColor;
            }
        }
        return -1;
    }
}

/// <summary>
/// One colour-swap rule, built by CreateReplaceInfo from a pair of slots. Its ElementColor values
/// are compared and written as ints.
/// </summary>
public struct ReplaceColorInfo
{
    public ElementColor originalColor;
    public ElementColor newColor;

    public ReplaceColorInfo(ElementColor originalColor,ElementColor newColor)
    {
        this.originalColor = originalColor;
        this.newColor = newColor;
    }
}
