/*
 * Caches one shared ElementPrototype per distinct type, color, subtype and HP, so the same
 * reference comes back for equal fields and can serve as a dictionary key. Each non-spawnable
 * prototype it hands out is recorded. InitAllSpecialTypes, called once the shared colors are
 * known, then fills each record with the concrete prototypes it expands to. It also points each of
 * those back to the record through CountedEp. GetSpawnablePrototypes reads those lists afterwards
 * and returns null for prototypes never recorded.
 */
using System;
using System.Collections.Generic;

public class ElementPrototypeHelper
{
    private List<ElementPrototype> singletonEelementPrototypes;
    /// <summary>
    /// Keyed by prototype reference, since ElementPrototype does not override equality. Each value
    /// lists the concrete prototypes the key expands to and stays empty until InitAllSpecialTypes
    /// runs.
    /// </summary>
    private Dictionary<ElementPrototype, List<ElementPrototype>> _nonSpawnableTypes;

    public ElementPrototypeHelper()
    {
        singletonEelementPrototypes = new List<ElementPrototype>();
        _nonSpawnableTypes = new Dictionary<ElementPrototype, List<ElementPrototype>>();
    }

    public List<ElementPrototype> SharedPrototypes
    {
        get
        {
            return singletonEelementPrototypes;
        }
    }

    public ElementPrototype GetSharedPrototype(ElementConfig conf)
    {
        return GetSharedPrototype(conf.type, conf.color, conf.subType, conf.hp);
    }

    public ElementPrototype GetSharedPrototype(ElementType type, ElementColor color = ElementColor.None, int subType = 0, int hp = 1)
    {
        // A music note given with subtype 0 carries its subtype in the color argument. For
        // example, MusicNote with a color whose value is 2 and subtype 0 becomes subtype 2 with no
        // color.
        if (type == ElementType.MusicNote && subType == 0)
        {
            subType = (int)color;
            color = ElementColor.None;
        }

        ElementPrototype matchedItem = null;
        for (int i = 0; i < singletonEelementPrototypes.Count; ++i)
        {
            if (singletonEelementPrototypes[i].DeepMatches(type, color, subType, hp))
            {
                matchedItem = singletonEelementPrototypes[i];
                break;
            }
        }
        if (matchedItem == null)
        {
            matchedItem = ElementPrototype.Create(type, color, subType, hp);
            singletonEelementPrototypes.Add(matchedItem);
        }
        if (matchedItem.IsNotSpawnable)
        {
            RegisterNonspawnableEP(matchedItem);
        }
        else if (matchedItem.Type == ElementType.MusicNote)
        {
            // A spawnable music note also registers the music-note prototype obtained with no
            // color or subtype, so InitAllSpecialTypes will expand that one too.
            RegisterNonspawnableEP(GetSharedPrototype(ElementType.MusicNote));
        }

        return matchedItem;
    }

    private void RegisterNonspawnableEP(ElementPrototype specialEP)
    {
        if (!_nonSpawnableTypes.ContainsKey(specialEP))
        {
            _nonSpawnableTypes.Add(specialEP, new List<ElementPrototype>());
        }
    }

    public List<ElementPrototype> GetSpawnablePrototypes(ElementPrototype ep)
    {
        List<ElementPrototype> outList;
        if (_nonSpawnableTypes.TryGetValue(ep, out outList))
        {
            return outList;
        }
        return null;
    }

    /// <summary>
    /// Run after placeholders are registered: each registered list is filled here from the given
    /// colors.
    /// </summary>
    public void InitAllSpecialTypes(List<ElementColor> sharedColors)
    {
        var iter = _nonSpawnableTypes.GetEnumerator();
        while (iter.MoveNext())
        {
            var specialEPRaw = iter.Current.Key;
            var spawnableTypes = iter.Current.Value;
            switch (specialEPRaw.Type)
            {
                case ElementType.Key:
                    for (int j = 0; j < sharedColors.Count; ++j)
                    {
                        // Keys take only colors strictly between 0 and ElementColor.Random, while
                        // the jelly-like types below take every shared color as given.
                        if (sharedColors[j] > 0 && sharedColors[j] < ElementColor.Random)
                        {
                            spawnableTypes.Add(GetSharedPrototype(specialEPRaw.Type, sharedColors[j], specialEPRaw.SubType, specialEPRaw.Hp));
                        }
                    }
                    break;
                case ElementType.Jelly:
                case ElementType.Bomb:
                case ElementType.Gift:
                case ElementType.Fish:
                case ElementType.WaterPot:
                case ElementType.MarkedJelly:
                    for (int j = 0; j < sharedColors.Count; ++j)
                    {
                        spawnableTypes.Add(GetSharedPrototype(specialEPRaw.Type, sharedColors[j], specialEPRaw.SubType, specialEPRaw.Hp));
                    }
                    break;
                case ElementType.MusicNote:
                    // Music notes expand to subtypes 1, 2 and 3, keeping the placeholder's color
                    // and HP.
                    for (int j = 1; j < 4; ++j)
                    {
                        spawnableTypes.Add(GetSharedPrototype(specialEPRaw.Type, specialEPRaw.Color, j, specialEPRaw.Hp));
                    }
                    break;
            }

            if (spawnableTypes.Count == 0)
            {
                MTDebug.LogError("None valid ep found");
            }
            for (int j = 0; j < spawnableTypes.Count; ++j)
            {
                if (spawnableTypes[j].CountedEp != null)
                {
                    MTDebug.LogError("seriously? countedEp");
                }
                // Each concrete prototype records the placeholder it expands from; one that
                // already had a link is logged and then overwritten.
                spawnableTypes[j].CountedEp = specialEPRaw;
            }
        }
    }
}
