/// <summary>
/// Step of a board-game turn in progress; saved as an int ("step") so an interrupted turn goes on.
/// </summary>
public enum BoardGameActivtyStep
{
    None,
    Rool,
    Move,
    Award,
    RandomAnim,
}
