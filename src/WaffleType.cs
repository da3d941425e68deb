/// <summary>
/// Sub type of a Waffle element.
/// </summary>
public enum WaffleType
{
    Normal = 0,
}
