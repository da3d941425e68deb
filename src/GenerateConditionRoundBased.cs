/*
 * A single prototype is spawned on a countdown of successful switches. The countdown starts from a
 * random entry of initCounts and drops by one on each SuccessfulSwitch notification. When it
 * reaches zero or below, the condition is met until the next switch and restarts at a random value
 * between minInterval and maxInterval. Generation is refused once the per-round or total count for
 * the prototype reaches its cap. A non-spawnable prototype is swapped for a random spawnable one.
 * The property binding made in the constructor is released by OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenerateConditionRoundBased: IGenerateCondition
{
    ElementPrototype _prototype;
    
    int minInterval;
    int maxInterval;
    int maxGenerateCountPerRound;
    int maxGenerateCountTotal;

    /// <summary>
    /// Zero or below means the element may spawn now.
    /// </summary>
    int count;// how many rounds until this element could be spawned
    
    bool _willSpawnThisRound;

    ItemGenerateCounter _counter;
    WeightedItems _weightedItems;
    ElementPrototypeHelper _epHelper;

    public GenerateConditionRoundBased(ElementPrototypeHelper epHelper, ElementPrototype prototype, ItemGenerateCounter counter, WeightedItems weighedItems,
        List<int> initCounts, int minI, int maxI, int maxPerRound, int maxTotal)
    {
        _epHelper = epHelper;
        _prototype = prototype;
        _counter = counter;
        _weightedItems = weighedItems;

        // An empty initCounts gives 0, which makes the element spawnable right away.
        count = initCounts.Count > 0 ? initCounts[UnityEngine.Random.Range(0, initCounts.Count)] : 0;
        _willSpawnThisRound = false;

        minInterval = minI;
        maxInterval = maxI;
        maxGenerateCountPerRound = maxPerRound;
        maxGenerateCountTotal = maxTotal;
        // The interval fields are assigned first because ResetCounter reads them.
        if (count <= 0)
        {
            _willSpawnThisRound = true;
            ResetCounter();
        }

        QuabeRex.ModelBinder.BindProp(ModelPropKey.SuccessfulSwitch.ToString(), OnSuccessfulSwitch);
    }

    #region IGenerateCondition functions
    public bool Setup(bool startDone, bool basedOnSwap)
    {
        // Inactive only when start is done and the setup is not based on a swap.
        if (startDone && !basedOnSwap)
            return false;
        return true;
    }

    public void OnDestroy()
    {
        QuabeRex.ModelBinder.UnbindProp(ModelPropKey.SuccessfulSwitch.ToString(), OnSuccessfulSwitch);
    }

    public bool IsConditionMet()
    {
        return _willSpawnThisRound;
    }

    public int GetPriority()
    {
        return ItemGenerator.CON_ROUND_BASED;
    }

    public ElementPrototype GenerateElementPrototype(GridPosition pos)
    {
        // Returning null lets lower-priority conditions in the ItemGenerator try instead.
        if (ReachGenerateLimit(_prototype))
            return null;
        if (!_prototype.IsNotSpawnable)
            return _prototype;

        List<ElementPrototype> prototypes = _epHelper.GetSpawnablePrototypes(_prototype);
        return prototypes[UnityEngine.Random.Range(0, prototypes.Count)];
    }
    #endregion

    bool ReachGenerateLimit(ElementPrototype ep)
    {
        // Both counter dictionaries must contain ep, or the indexer throws.
        if (_counter.roundGeneCount[ep] >= maxGenerateCountPerRound || _counter.totalGeneCount[ep] >= maxGenerateCountTotal)
            return true;
        return false;
    }

    void ResetCounter()
    {
        // The int overload of Random.Range excludes its upper bound, so the +1 makes maxInterval
        // reachable. For example, 2 and 4 give 2, 3 or 4.
        count = UnityEngine.Random.Range(minInterval, maxInterval + 1);
    }

    void OnSuccessfulSwitch(System.Object obj)
    {
        // Example: with count 2, the first switch leaves 1 and no spawn. The second leaves 0, sets
        // the flag and draws a new countdown. The flag is cleared again on the next switch.
        _willSpawnThisRound = false;
        if ((--count) <= 0)
        {
            _willSpawnThisRound = true;
            ResetCounter();
        }
    }
}
