using System.Collections.Generic;

/// <summary>
/// The condition every item generator falls back to: it always spawns, picking by weight from the
/// generator's own weights (selfElementWeights: its list in override mode, else the shared one plus
/// its own) and leaving out the prototypes that reached their limit on the board, in this round or
/// in total; a reduction rate lowers a prototype's weight for each one on the board.
/// </summary>
public class GenerateConditionDefault : IGenerateCondition
{
    const int PRIORITY = 100;

    private ElementPrototypeHelper _epHelper;
    private Dictionary<ElementPrototype, int> _maxOnBoard;
    private Dictionary<ElementPrototype, int> _maxSpawnPerRound;
    private Dictionary<ElementPrototype, int> _maxSpawnTotal;
    private Dictionary<ElementPrototype, float> _reductionRate;
    private ItemGenerateCounter _counter;
    private MultiDropMode _dropMode;

    public List<KeyValuePair<ElementPrototype, int>> selfElementWeights;

    /// <summary>Colours of jelly this generator spawns without a total limit.</summary>
    public HashSet<ElementColor> countUnlimitedJelly = new HashSet<ElementColor>();

    public GenerateConditionDefault(ElementPrototypeHelper epHelper,
        Dictionary<ElementPrototype, int> maxOnBoard, Dictionary<ElementPrototype, int> maxSpawnPerRound,
        Dictionary<ElementPrototype, int> maxSpawnTotal, Dictionary<ElementPrototype, float> reductionRate,
        WeightedItems weightedItems, ItemGenerateCounter counter, MultiDropMode dropMode, GeneratorWeightedItems generatorWeights)
    {
        _epHelper = epHelper;
        _maxOnBoard = maxOnBoard;
        _maxSpawnPerRound = maxSpawnPerRound;
        _maxSpawnTotal = maxSpawnTotal;
        _reductionRate = reductionRate;
        _counter = counter;
        _dropMode = dropMode;

        selfElementWeights = new List<KeyValuePair<ElementPrototype, int>>();
        if (generatorWeights == null || generatorWeights.mode != GeneratorWeightedItems.OVERRIDE_MODE)
        {
            selfElementWeights.AddRange(weightedItems.ElemWeights);
        }
        if (generatorWeights != null)
        {
            selfElementWeights.AddRange(generatorWeights.elemWeights);
        }

        for (int i = 0; i < selfElementWeights.Count; i++)
        {
            ElementPrototype ep = selfElementWeights[i].Key;
            if (ep.Type == ElementType.Jelly && !_maxSpawnTotal.ContainsKey(ep))
            {
                countUnlimitedJelly.Add(ep.Color);
            }
        }
    }

    /// <summary>The generator drops cupcakes with no limit on their total.</summary>
    public bool CupIsUnlimited()
    {
        for (int i = 0; i < selfElementWeights.Count; i++)
        {
            ElementPrototype ep = selfElementWeights[i].Key;
            if (ep.Type == ElementType.CupCake && selfElementWeights[i].Value > 0 && !_maxSpawnTotal.ContainsKey(ep))
            {
                return true;
            }
        }
        return false;
    }

    public bool Setup(bool startDone, bool basedOnSwap)
    {
        return true;
    }

    public bool IsConditionMet()
    {
        return true;
    }

    public int GetPriority()
    {
        return PRIORITY;
    }

    public ElementPrototype GenerateElementPrototype(GridPosition pos)
    {
        if (_dropMode != null)
        {
            ElementPrototype again = _dropMode.TryGetElementPrototype(this);
            if (again != null)
            {
                return again;
            }
        }

        List<ElementPrototype> candidates = new List<ElementPrototype>();
        List<int> weights = new List<int>();
        for (int i = 0; i < selfElementWeights.Count; i++)
        {
            ElementPrototype ep = selfElementWeights[i].Key;
            int weight = selfElementWeights[i].Value;
            if (weight <= 0 || ReachedLimit(ep))
            {
                continue;
            }
            float rate;
            if (_reductionRate.TryGetValue(ep, out rate))
            {
                int onBoard = CountOf(_counter.countsOnBoard, ep);
                for (int k = 0; k < onBoard; k++)
                {
                    weight = (int)(weight * rate);
                }
                if (weight <= 0)
                {
                    continue;
                }
            }
            candidates.Add(ep);
            weights.Add(weight);
        }
        if (candidates.Count == 0)
        {
            return null;
        }
        ElementPrototype chosen = candidates[QuabeRex.Utils.MathUtil.RandomByWeight(weights.ToArray())];
        if (chosen.IsNotSpawnable)
        {
            List<ElementPrototype> spawnable = _epHelper.GetSpawnablePrototypes(chosen);
            if (spawnable == null || spawnable.Count == 0)
            {
                return null;
            }
            chosen = spawnable[UnityEngine.Random.Range(0, spawnable.Count)];
        }
        if (_dropMode != null)
        {
            _dropMode.RegisterElementPrototype(this, chosen);
        }
        return chosen;
    }

    bool ReachedLimit(ElementPrototype ep)
    {
        int max;
        if (_maxOnBoard.TryGetValue(ep, out max) && CountOf(_counter.countsOnBoard, ep) >= max)
        {
            return true;
        }
        if (_maxSpawnPerRound.TryGetValue(ep, out max) && CountOf(_counter.roundGeneCount, ep) >= max)
        {
            return true;
        }
        return _maxSpawnTotal.TryGetValue(ep, out max) && CountOf(_counter.totalGeneCount, ep) >= max;
    }

    static int CountOf(Dictionary<ElementPrototype, int> counts, ElementPrototype ep)
    {
        int n;
        return counts != null && counts.TryGetValue(ep, out n) ? n : 0;
    }

    public void OnDestroy()
    {
    }
}
