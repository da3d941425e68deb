namespace QuabeRex.Utils
{
    /// <summary>Board directions; the numbers are the direction codes of the level files (Up raises the row).</summary>
    public enum Direction
    {
        None = 0,
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        LeftUp = 5,
        LeftDown = 6,
        RightUp = 7,
        RightDown = 8,
    }
}
