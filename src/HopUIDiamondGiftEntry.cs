using UnityEngine.UI;

/// <summary>
/// Map icon of the coin gift box of the good neighbour promotion (its MapButtonType).
/// </summary>
public class HopUIDiamondGiftEntry : PromotionEntry
{
    public Text textTime;

    protected override Text timeText
    {
        get { return textTime; }
    }

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionGoodNeighbour.Instance;
        }
    }
}
