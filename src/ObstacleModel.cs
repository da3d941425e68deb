/// <summary>
/// Represents an obstacle on a board cell. Its type, subtype and color are fixed at construction,
/// and its hit points come from ItemModel. The constructor sets the base fields, turns on the
/// behavior flags that belong to the type, takes the maximum hp from GameConfig, and then passes hp
/// through the base hp property. A container can hold an element in hidenElement, which level
/// target counting reads in place of the cell's element.
/// </summary>
public class ObstacleModel : ItemModel
{
    private ObstacleType _type;         //障碍物类型
    private int _subType;
    private ElementColor _color;
    public ElementModel hidenElement;
    // Set when a clear hits a container: its hp before the clear picks the break animation.
    public bool clearMark;
    public int hpBeforeClear;


    public ObstacleModel(ObstacleType type, int hp, int rowSpan = 1, int colSpan = 1, ElementColor color = ElementColor.None, int subType = 0)
    {
        _type = type;
        _hp = hp;
        _rowSpan = rowSpan;
        _colSpan = colSpan;
        _subType = subType;
        hidenElement = null;

        // InitProperties fills the type flags and _maxHp; ValidateProperties then runs _hp back
        // through the hp property of ItemModel.
        ValidateBaseProperties();
        InitProperties();
        ValidateProperties();
        _name = _type.ToString();
        _color = color;
    }

    /// <summary>
    /// Obstacles built from config are always 1 by 1.
    /// </summary>
    public ObstacleModel(ObstacleConfig conf)
        : this(conf.type, conf.hp, 1, 1, conf.color, conf.subType)
    {
    }

    public ObstacleType type
    {
        get
        {
            return _type;
        }
    }

    public int subType
    {
        get
        {
            return _subType;
        }
    }

    public ElementColor color
    {
        get
        {
            return _color;
        }
    }

    private void ValidateBaseProperties()
    {
    }

    private void InitProperties()
    {
        // Types not listed here keep the flag defaults of ItemModel.
        switch (_type)
        {
            case ObstacleType.Pretzel:
                _isElimByBomb = _isElimByMatchElimDown = true;
                break;
            case ObstacleType.Bubble:
                _isSwappable = _isMovable = _isElimByBomb = _isElimByMatchElimDown = _isPassElim = _isReverse = true;
                break;
            case ObstacleType.Chain:
                _isInvincible = _isCoverColor = _isBlockConveyor = true;
                break;
            case ObstacleType.Container:
                _isElimByBomb = _isSideElimByMatch = _isCoverColor = true;
                break;
            case ObstacleType.IceBlock:
                _isElimByBomb = _isElimByMatchElimDown = true;
                break;
        }

        // The maximum hp is looked up for every type, including those not handled in the switch.
        _maxHp = GameConfig.GetMaxHP(_type);
    }

    public bool MoveWithElement()
    {
        // Only ice blocks return true.
        if (_type == ObstacleType.IceBlock)
        {
            return true;
        }

        return false;
    }

    private void ValidateProperties()
    {
        hp = _hp;
    }

    public override bool CanUseProp(PropsType propType)
    {
        // Spoon is the only prop accepted. A chain is invincible, so it never accepts it.
        if (propType == PropsType.Spoon)
        {
            return (isElimByBomb && !isSteady && !_isInvincible && !isDead);
        }

        return false;
    }

    public override string ToString()
    {
        // For example, a bubble at row 3, column 4 prints "Bubble:3_4".
        return _name + ":" + _row + "_" + _col;
    }

    public static ObstacleModel CreateBubble()
    {
        ObstacleModel model = new ObstacleModel(ObstacleType.Bubble, 1, 1, 1, ElementColor.None, 0);
        return model;
    }

	public static ObstacleModel CreatePretzel()
	{
		return new ObstacleModel(ObstacleType.Pretzel, 1, 1, 1, ElementColor.None, 0);
	}
}
