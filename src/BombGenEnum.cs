/// <summary>
/// Fourteen members with implicit values zero through thirteen in declaration order.
/// </summary>
public enum BombGenEnum
{
    h3,
    h4,
    h5,
    h6,
    v3,
    v4,
    v5,
    v6,
    L33,
    L34,
    T33,
    C33,
    S22,
    D51,
}
