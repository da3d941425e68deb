/*
 * Holds the set of mode types a level uses, without duplicates, and answers membership queries
 * against it.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelModeInfo
{

    private HashSet<LevelModeType> _modeTypes;

    public LevelModeInfo()
    {
        _modeTypes = new HashSet<LevelModeType>();
    }

    public void AddType(LevelModeType type)
    {
        if (_modeTypes.Contains(type))
            return;
        _modeTypes.Add(type);
    }

    public bool HasType(LevelModeType type)
    {
        return _modeTypes.Contains(type);
    }

    /// <summary>
    /// Returns true only when every listed type is in the set. An empty list gives true.
    /// </summary>
    public bool HasTypes(params LevelModeType[] types)
    {
        for (int i = 0; i < types.Length; i++)
        {
            if (!_modeTypes.Contains(types[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns whichever type the set enumerates first, so with several types the result follows
    /// set order. An empty set gives CollectItems.
    /// </summary>
    public LevelModeType GetLevelModeType()
    {
        HashSet<LevelModeType>.Enumerator tor = _modeTypes.GetEnumerator();
        if (tor.MoveNext())
            return tor.Current;
        return LevelModeType.CollectItems;
    }

    public override string ToString()
    {
        // Starts as null. Appending to null gives an empty string, so an empty set prints only the
        // "LevelMode: " prefix.
        string levelModeName = null;
        HashSet<LevelModeType>.Enumerator tor = _modeTypes.GetEnumerator();
        while (tor.MoveNext())
        {
            levelModeName += tor.Current.ToString();
            levelModeName += " ; ";
        }
        return "LevelMode: " + levelModeName;
    }

}
