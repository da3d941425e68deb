/// <summary>
/// Border between the cells key1 and key2, whose Hp reads and writes straight into its
/// BorderConfig; CanRemove holds once a non-steady border's Hp falls to zero or below.
/// </summary>
public class BorderModel
{
    public int key1;
    public int key2;
    BorderConfig _config;

    public BorderModel(int key1_, int key2_, BorderConfig conf_)
    {
        key1 = key1_;
        key2 = key2_;
        _config = conf_;
    }

    public bool IsSteady
    {
        get { return _config.isSteady; }
    }

    public bool CanRemove { get { return !IsSteady && Hp <= 0; } }

    public int Hp
    {
        get { return _config.hp; }

        set { _config.hp = value; }
    }
}
