/*
 * Describes a board element by type, color, subtype and hit points, all fixed once created, plus a
 * settable link to the prototype it counts toward. Whether it can be spawned is decided once, at
 * construction: colored kinds given no color, and music notes with subtype zero, are flagged as
 * non-spawnable placeholders. Matching compares either the first three fields or all four.
 */
using System;

public class ElementPrototype
{
    private ElementType type;
    private int subType;
    private ElementColor color;
    private int hp;

    /// <summary>
    /// Set by ElementPrototypeHelper.InitAllSpecialTypes to the non-spawnable placeholder that this
    /// concrete prototype expands from; it stays null otherwise.
    /// </summary>
    private ElementPrototype countedEP;

    private bool _notSpawnable;

    private ElementPrototype(ElementType etype, ElementColor ecolor, int sub,  int elemHP)
    {
        type = etype;
        subType = sub;
        color = ecolor;
        hp = elemHP;
        countedEP = null;
        // Computed once here, so it relies on type, color and subType having been assigned on the
        // lines above.
        _notSpawnable = CannotSpawnElementPrototype();
    }

    public ElementType Type
    {
        get
        {
            return type;
        }
    }
    public int SubType
    {
        get
        {
            return subType;
        }
    }

    public ElementColor Color
    {
        get
        {
            return color;
        }
    }

    public int Hp
    {
        get
        {
            return hp;
        }
    }

    public ElementPrototype CountedEp
    {
        get
        {
            return countedEP;
        }
        set
        {
            countedEP = value;
        }
    }

    public bool IsNotSpawnable
    {
        get
        {
            return _notSpawnable;
        }
    }

    /// <summary>
    /// The defaults give a colorless, subtype-0, 1-HP element; for a colored type such as Jelly,
    /// that default makes a non-spawnable prototype.
    /// </summary>
    public static ElementPrototype Create(ElementType etype, ElementColor ecolor = ElementColor.None, int sub = 0, int elemHp = 1)
    {
        return new ElementPrototype(etype, ecolor, sub, elemHp);
    }

    public bool ShallowMatches(ElementType etype, ElementColor ecolor, int sType)
    {
        return type == etype && color == ecolor && subType == sType;
    }

    public bool DeepMatches(ElementType etype, ElementColor ecolor, int sType, int hhp)
    {
        return type == etype && color == ecolor && subType == sType && hp == hhp;
    }

    /// <summary>
    /// Example: a Bomb with ElementColor.None returns true and a Bomb with a color returns false;
    /// any type not listed here always returns false.
    /// </summary>
    private bool CannotSpawnElementPrototype()
    {
        switch (type)
        {
            case ElementType.Jelly:
            case ElementType.Bomb:
            case ElementType.Gift:
            case ElementType.Fish:
            case ElementType.WaterPot:
            case ElementType.Key:
            case ElementType.MarkedJelly:
                if (color == ElementColor.None)
                {
                    return true;
                }
                break;
            case ElementType.MusicNote:
                if (subType == 0)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public override string ToString()
    {
        string desc = string.Format("[ElementPrototype: {0}, {2}, Subtype:{1}, Hp:{3}]", Type.ToString(), SubType, Color.ToString(), Hp);
        if (_notSpawnable)
            desc += "   (non-spawnable!)";
        if (countedEP != null)
            desc += "  Counts on:" + countedEP;
        return desc;
    }
}
