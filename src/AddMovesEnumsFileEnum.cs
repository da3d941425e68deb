/// <summary>
/// Has a single member, AddMoves, whose value is 0.
/// </summary>
public enum AddMovesEnumsFileEnum
{
    AddMoves
}
