/// <summary>
/// Props chosen before a level starts; the ones before notForSell are sold, AddStep to Max are counted in the level log.
/// </summary>
public enum StartPropType
{
    None = 0,
    NONE = None,
    none = None,
    Stripe = 1,
    Square = 2,
    ColorBomb = 3,
    Line = 4,
    SmallPair = 5,
    notForSell = 6,
    AddStep = 7,
    Max = 8,
}
