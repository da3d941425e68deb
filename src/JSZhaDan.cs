/// <summary>
/// The bomb kinds that a plank's target sub type names by number (E1 is 1 …): PlankView picks the
/// plank's skin from them.
/// </summary>
public enum JSZhaDan
{
    E1 = 1,
    E2 = 2,
    E3 = 3,
    E4 = 4,
    E6 = 6,
    E9 = 9,
}
