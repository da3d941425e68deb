
/// <summary>
/// 附加物
/// </summary>
public class AdditionModel : ItemModel
{
    public static class Factory
    {
        public static AdditionModel Create(AdditionType type, int hp = 1, int rowSpan = 1, int colSpan = 1)
        {
            AdditionModel am = null;
            switch (type)
            {
                case AdditionType.Tiles:
                case AdditionType.IceLayer:
                    am = new AdditionModel(type, hp, rowSpan, colSpan);
                    break;
                case AdditionType.RedCarpet:
                    am = new RedCarpetModel(type, hp, rowSpan, colSpan);
                    break;
            }
            return am;
        }

        public static AdditionModel Create(AdditionConfig config)
        {
            return Create(config.type, config.hp, config.rowSpan, config.colSpan);
        }
    }

    private AdditionType _type;
    public CellModel cellModel;

    /// <summary>
    /// The steps run in a fixed order: the base fields are set, max HP is looked up per type, then
    /// the virtual InitProperties runs, so a subclass override runs before that subclass's own
    /// constructor body, and last ValidateProperties.
    /// </summary>
    protected AdditionModel(AdditionType type, int hp, int rowSpan = 1, int colSpan = 1)
    {
        this._type = type;
        this._hp = hp;
        this._rowSpan = rowSpan;
        this._colSpan = colSpan;
        // Max HP comes from GameConfig for the type, not from the caller, so hp and maxHp can come
        // from different sources.
        this._maxHp = GameConfig.GetMaxHP(_type);
        _name = _type.ToString();
        ValidateBaseProperties();
        InitProperties();
        ValidateProperties();
    }

    public AdditionType type
    {
        get
        {
            return _type;
        }
    }

    public virtual string ResPath
    {
        get
        {
            return "Level/Additions/SpineAddition";
        }
    }

    /// <summary>
    /// Only the base InitProperties sets this, for Tiles and IceLayer; RedCarpetModel overrides
    /// InitProperties without touching it, so it stays false there unless set through IsConvey.
    /// </summary>
    private bool _isConvey;

    public bool IsConvey
    {
        get
        {
            return _isConvey;
        }

        set
        {
            _isConvey = value;
        }
    }

    public bool IsHoney
    {
        get
        {
            return type == AdditionType.Honey;
        }
    }

    public bool IsTiles
    {
        get
        {
            return type == AdditionType.Tiles;
        }
    }

    public bool IsIceLayer
    {
        get
        {
            return type == AdditionType.IceLayer;
        }
    }

    public bool IsRedCarpet
    {
        get
        {
            return type == AdditionType.RedCarpet;
        }
    }

    /// <summary>
    /// 校验配置
    /// </summary>
    private void ValidateBaseProperties()
    {

    }

    /// <summary>
    /// 初始化属性
    /// </summary>
    public virtual void InitProperties()
    {
        // Tiles and IceLayer are removed when the item above dies and can be conveyed; other types
        // keep their defaults here.
        switch (_type)
        {
            case AdditionType.Tiles:
            case AdditionType.IceLayer:
                _isElimOnUpDead = true;
                _isConvey = true;
                break;
        }
    }

    /// <summary>
    /// 验证属性
    /// </summary>
    private void ValidateProperties()
    {
        // Puts the constructor value for _hp back through the inherited hp property, so it takes
        // the same setter path as later HP changes.
        hp = _hp;
    }

    /// <summary>
    /// Only the Spoon prop is ever accepted, and only on an item that is eliminated when the one
    /// above dies, is not steady and is not yet dead; every other prop returns false.
    /// </summary>
    public override bool CanUseProp(PropsType propType)
    {
        if (propType == PropsType.Spoon)
        {
            if (isElimOnUpDead && !isSteady && !isDead)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// For example, a Tiles addition at row 3, column 4 prints as "Tiles:3_4".
    /// </summary>
    public override string ToString()
    {
        return _name + ":" + _row + "_" + _col;
    }
}
