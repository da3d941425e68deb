/*
 * Promotion entry for the Mother's Day sale, bound to PromotionMothersDay and the public time
 * text.
 */
using UnityEngine.UI;

public class MothersDaySaleEntry : PromotionEntry
{
    public Text textTime;

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionMothersDay.Instance;
        }
    }

    protected override Text timeText
    {
        get
        {
            return textTime;
        }
    }
}
