using UnityEngine.UI;

/// <summary>
/// Map icon bound to the shared PromotionThanksGiving singleton.
/// </summary>
public class ThanksGivingSaleActivityEntry : PromotionEntry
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
            return PromotionThanksGiving.Instance;
        }
    }
}
