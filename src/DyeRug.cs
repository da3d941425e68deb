/// <summary>
/// A dye rug holding an element colour, taken either from a colour or from a config, with its grid
/// position assigned later through SetPosition.
/// </summary>
public class DyeRug
{
    GridPosition _pos;
    ElementColor _color;

    public DyeRug(ElementColor color)
    {
        _color = color;
    }

    public DyeRug(DyeRugConfig config)
    {
        _color = config.color;
    }

    public GridPosition pos
    {
        get { return _pos; }
    }

    public void SetPosition(int row, int col)
    {
        _pos = new GridPosition(row, col);
    }

    public ElementColor color
    {
        get { return _color; }
    }

    public override string ToString()
    {
        return string.Format("[DyeRug pos:{0} color:{1}]", _pos, _color);
    }
}
