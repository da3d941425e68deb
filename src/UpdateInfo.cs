/// <summary>
/// Holds an item's name, download name and total size, plus a public, writable count of downloaded
/// units from which progress, whole percent and completion are derived.
/// </summary>
internal class UpdateInfo
{
    public int dlSize;

    private string _name;

    private string _dlName;

    private int _size;

    public string name
    {
        get
        {
            return _name;
        }
    }

    public string dlName
    {
        get
        {
            return _dlName;
        }
    }

    public int size
    {
        get
        {
            return _size;
        }
    }

    public float dlProgress
    {
        get
        {
            // Float division, so a zero size gives NaN or infinity instead of throwing; 250 of
            // 1000 gives 0.25.
            return (float)dlSize / _size;
        }
    }

    public int dlPercent
    {
        get
        {
            // The cast truncates, so progress of 0.999 reports 99, not 100.
            return (int)(dlProgress * 100f);
        }
    }

    public bool dlComplete
    {
        get
        {
            // Requires an exact match, so a dlSize above size does not count as complete.
            return dlSize == _size;
        }
    }

    public UpdateInfo(string name, string dlName, int size, int dlSize)
    {
        _name = name;
        _dlName = dlName;
        _size = size;
        this.dlSize = dlSize;
    }
}
