using UnityEngine;

/// <summary>
/// Base of the board's items (elements, obstacles, additions, curtains, planks …): where the item
/// stands, how far it reaches, its hp and the flags that say how it may be eliminated and moved.
/// The subclasses set the flags from their type.
/// </summary>
public class ItemModel
{
    protected int _row;
    protected int _col;
    protected int _rowSpan = 1;
    protected int _colSpan = 1;
    protected int _hp = 1;
    protected int _lastHp = 1;
    protected int _maxHp = 1;
    protected string _name = string.Empty;
    protected LevelSkinType _levelSkinType = LevelSkinType.Normal;

    protected bool _isSteady;
    protected bool _isExitable;
    protected bool _isSwappable;
    protected bool _isMovable;
    protected bool _isMatchElement;
    protected bool _isElimByMatch;
    protected bool _isSideElimByMatch;
    protected bool _isSideElimByPoint;
    protected bool _isElimByBomb;
    protected bool _isElimByFireWork;
    protected bool _isElimOnUpDead;
    protected bool _isElimBySideElimUp;
    protected bool _isElimByMatchElimDown;
    protected bool _isElimBySideElimDown;
    protected bool _isCoverColor;
    protected bool _isBlockStripedBomb;
    protected bool _isBlockConveyor;
    protected bool _isPassElim;
    protected bool _isReverse;
    protected bool _isInvincible;
    protected bool _isSupportMoveToLawnmower;

    /// <summary>The item (a bomb, a piano) whose elimination holds this one, so it is not hit twice meanwhile.</summary>
    public ItemModel elimLocker;

    public bool isElimLocked
    {
        get { return elimLocker != null; }
    }

    /// <summary>How long the cell under this item refuses to receive after it is eliminated.</summary>
    public float forbiddenRecieveDelayTime;

    public int row { get { return _row; } }
    public int col { get { return _col; } }
    public int rowSpan { get { return _rowSpan; } }
    public int colSpan { get { return _colSpan; } }
    public string name { get { return _name; } }

    public GridPosition position
    {
        get { return new GridPosition(_row, _col); }
        set { SetPosition(value.row, value.col); }
    }

    public GridRange range
    {
        get { return new GridRange(_row, _col, _rowSpan, _colSpan); }
    }

    public bool isRanged
    {
        get { return _rowSpan > 1 || _colSpan > 1; }
    }

    public void SetPosition(int row, int col)
    {
        _row = row;
        _col = col;
    }

    public void SetPosition(GridPosition pos)
    {
        SetPosition(pos.row, pos.col);
    }

    /// <summary>
    /// Setting hp keeps the value before the change in lastHp; hp never goes below 0.
    /// </summary>
    public int hp
    {
        get { return _hp; }
        set
        {
            _lastHp = _hp;
            _hp = Mathf.Max(0, value);
        }
    }

    public int lastHp { get { return _lastHp; } }

    public bool isDead
    {
        get { return _hp <= 0; }
    }

    public bool isInvincible
    {
        get { return _isInvincible; }
        set { _isInvincible = value; }
    }

    public LevelSkinType levelSkinType { get { return _levelSkinType; } }

    public bool isSteady { get { return _isSteady; } }
    public bool isMatchElement { get { return _isMatchElement; } }
    public bool isElimOnUpDead { get { return _isElimOnUpDead; } }
    public bool isElimByMatchElimDown { get { return _isElimByMatchElimDown; } }
    public bool isCoverColor { get { return _isCoverColor; } }
    public bool isBlockStripedBomb { get { return _isBlockStripedBomb; } }
    public bool isPassElim { get { return _isPassElim; } }
    public bool isReverse { get { return _isReverse; } }
    public bool isSupportMoveToLawnmower { get { return _isSupportMoveToLawnmower; } }

    public virtual bool isElimByMatch { get { return _isElimByMatch; } }
    public virtual bool isElimByBomb { get { return _isElimByBomb; } }
    public virtual bool isElimByFireWork { get { return _isElimByFireWork; } }
    public virtual bool isMovable { get { return _isMovable; } }
    public virtual bool isSwappable { get { return _isSwappable; } }
    public virtual bool isSideElimByMatch
    {
        get { return _isSideElimByMatch; }
        set { _isSideElimByMatch = value; }
    }

    /// <summary>
    /// Only some elements (the fairy, lollipop and the fairy's destination) show through the grid's mask.
    /// </summary>
    public bool IsGridUnMasked
    {
        get
        {
            ElementModel elem = this as ElementModel;
            return elem != null && (elem.type == ElementType.Fairy || elem.type == ElementType.Lollipop || elem.type == ElementType.FairyDestination);
        }
    }

    public virtual bool CanUseProp(PropsType propType)
    {
        return false;
    }

    protected virtual void InitSkinType()
    {
    }
}
