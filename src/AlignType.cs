/// <summary>
/// How a looped list lines its items up.
/// </summary>
public enum AlignType
{
    AlignCenter,
    AlignToMin,
    AlignToMax,
}
