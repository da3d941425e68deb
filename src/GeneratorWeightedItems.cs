/*
 * Holds a mode flag and a list of prototype-weight pairs for one generator. Each configured
 * ElementConfig is resolved to its shared prototype.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneratorWeightedItems
{
    public const int USE_SELF_MODE = 0;
    public const int OVERRIDE_MODE = 1;

    public int mode;
    public List<KeyValuePair<ElementPrototype, int>> elemWeights;

    public GeneratorWeightedItems()
    {
        elemWeights = new List<KeyValuePair<ElementPrototype, int>>();
    }

    public void Init(int modeValue, Dictionary<ElementConfig, int> defaultWeights, ElementPrototypeHelper epHelper)
    {
        mode = modeValue;
        foreach (var kvp in defaultWeights)
        {
            var elemConf = kvp.Key;
            var prototype = epHelper.GetSharedPrototype(elemConf);
            // Entries are appended, so a second Init call adds duplicates.
            elemWeights.Add(new KeyValuePair<ElementPrototype, int>(prototype, kvp.Value));
        }
    }
    
}
