/// <summary>
/// The kinds of birds on the map.
/// </summary>
public enum BirdType
{
    GraySparrow,
    BlueSparrow,
    YellowSparrow,
}
