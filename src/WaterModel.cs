/// <summary>
/// The water level of a grid: rows below it are filled and flow the other way. The offset is how
/// far the level has moved since the camera point's own level.
/// </summary>
public class WaterModel
{
    private int _waterLevel;
    private int _offset;

    public int CurrentWaterLevel
    {
        get { return _waterLevel + _offset; }
    }

    public void SetWaterLevel(int level)
    {
        _waterLevel = level;
    }

    public void ResetWaterOffset(int offset)
    {
        _offset = offset;
    }
}
