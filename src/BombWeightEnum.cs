/// <summary>
/// Eight members with implicit values zero through seven in declaration order.
/// </summary>
public enum BombWeightEnum
{
    verticalBomb,
    horizontalBomb,
    squareBomb,
    colorBomb,
    fishBomb,
    dyeBomb,
    crossBomb,
    rndStripBomb
}
