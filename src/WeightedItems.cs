using System.Collections.Generic;

/// <summary>
/// The shared element weights of a level's item generators, as prototypes, and the colours they
/// use (SharedColors): the colours of the jellies, marked jellies and other coloured elements that
/// have weight.
/// </summary>
public class WeightedItems
{
    private List<KeyValuePair<ElementPrototype, int>> _elemWeights = new List<KeyValuePair<ElementPrototype, int>>();
    private List<ElementColor> _sharedColors = new List<ElementColor>();

    public List<KeyValuePair<ElementPrototype, int>> ElemWeights
    {
        get { return _elemWeights; }
    }

    public List<ElementColor> SharedColors
    {
        get { return _sharedColors; }
    }

    public void InitElemWeights(Dictionary<ElementConfig, int> weights, ElementPrototypeHelper epHelper)
    {
        _elemWeights.Clear();
        _sharedColors.Clear();
        foreach (KeyValuePair<ElementConfig, int> kv in weights)
        {
            if (kv.Value <= 0)
            {
                continue;
            }
            ElementPrototype ep = epHelper.GetSharedPrototype(kv.Key);
            _elemWeights.Add(new KeyValuePair<ElementPrototype, int>(ep, kv.Value));
            if (ep.Color != ElementColor.None && !_sharedColors.Contains(ep.Color))
            {
                _sharedColors.Add(ep.Color);
            }
        }
    }

    /// <summary>The weight of each colour of plain jelly.</summary>
    public Dictionary<ElementColor, int> GetJellyColorWeights()
    {
        Dictionary<ElementColor, int> result = new Dictionary<ElementColor, int>();
        for (int i = 0; i < _elemWeights.Count; i++)
        {
            ElementPrototype ep = _elemWeights[i].Key;
            if (ep.Type == ElementType.Jelly && ep.Color != ElementColor.None)
            {
                int w;
                result.TryGetValue(ep.Color, out w);
                result[ep.Color] = w + _elemWeights[i].Value;
            }
        }
        return result;
    }

    /// <summary>For each colour, the weight of its marked jelly and that of both jellies together.</summary>
    public Dictionary<ElementColor, ElementColorPairWeight> GetJellyColorWeightsWithMarkedJelly()
    {
        Dictionary<ElementColor, ElementColorPairWeight> result = new Dictionary<ElementColor, ElementColorPairWeight>();
        for (int i = 0; i < _elemWeights.Count; i++)
        {
            ElementPrototype ep = _elemWeights[i].Key;
            if ((ep.Type != ElementType.Jelly && ep.Type != ElementType.MarkedJelly) || ep.Color == ElementColor.None)
            {
                continue;
            }
            ElementColorPairWeight pair;
            if (!result.TryGetValue(ep.Color, out pair))
            {
                pair = new ElementColorPairWeight();
                result.Add(ep.Color, pair);
            }
            pair.normalAndMarkedColorWeight += _elemWeights[i].Value;
            if (ep.Type == ElementType.MarkedJelly)
            {
                pair.markedColorWeight += _elemWeights[i].Value;
            }
        }
        return result;
    }
}
