using QuabeRex;

/// <summary>
/// One target of a level: which item (type, sub type, colour), how many are required and how many
/// are eliminated so far. A target whose config gives no number is dynamic: its requirement is
/// what the boards hold, counted when the level is built.
/// </summary>
public class TargetModel
{
    private ItemType _type;
    private int _subType;
    private ElementColor _color;
    private int _numReq;
    private int _numElim;
    private bool _isDynamic;

    /// <summary>How many collected pieces have reached the target on the top bar.</summary>
    public int NumFlyArrived;

    public TargetModel(TargetConfig conf)
    {
        _type = conf.type;
        _subType = conf.subType;
        _color = conf.color;
        _isDynamic = conf.num <= 0;
        _numReq = _isDynamic ? 0 : conf.num;
        _numElim = 0;
        NumFlyArrived = 0;
    }

    public ItemType type { get { return _type; } }
    public int subType { get { return _subType; } }
    public ElementColor color { get { return _color; } }
    public int numReq { get { return _numReq; } }
    public int numElim { get { return _numElim; } }
    public bool isDynamic { get { return _isDynamic; } }

    public bool isComplete
    {
        get { return _numElim >= _numReq; }
    }

    public bool EqualItem(ItemType type, int subType, ElementColor color)
    {
        return _type == type && _subType == subType && _color == color;
    }

    public void AddNumReq(int num)
    {
        _numReq += num;
        if (_numReq < 0)
        {
            _numReq = 0;
        }
    }

    /// <summary>
    /// Counts num more eliminated and tells the top bar (ModelPropKey.LevelTargets) by how much the
    /// shown remainder goes down.
    /// </summary>
    public void AddNumElim(int num)
    {
        _numElim += num;
        ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(this, -num, true));
    }

    public int GetRemainNum()
    {
        return _numReq > _numElim ? _numReq - _numElim : 0;
    }

    public int GetRemain()
    {
        return GetRemainNum();
    }

    public void SetCheatWin()
    {
        if (_numElim < _numReq)
        {
            AddNumElim(_numReq - _numElim);
        }
    }

    public override string ToString()
    {
        return string.Format("[Target {0} {1} {2}: {3}/{4}]", _type, _subType, _color, _numElim, _numReq);
    }
}
