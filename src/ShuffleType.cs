/// <summary>
/// Which cells a shuffle of the board may take in.
/// </summary>
public enum ShuffleType
{
    Normal = 0,
    ContainCellsUnderCurtains,
    ContainCellsUnderPlanks,
}
