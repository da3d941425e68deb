using UnityEngine.UI;

/// <summary>
/// Map icon of the coin gift boxes, shared by the daily gift (PromotionDaily) and the good
/// neighbour gift (PromotionGoodNeighbour): it stands for whichever of them can show, the daily
/// one first.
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
            if (!PromotionDaily.Instance.CanShow && PromotionGoodNeighbour.Instance.CanShow)
            {
                return PromotionGoodNeighbour.Instance;
            }
            return PromotionDaily.Instance;
        }
    }
}
