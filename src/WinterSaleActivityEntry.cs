/*
 * Winter sale entry icon: it gives the promotion base its countdown Text and the PromotionWinter
 * singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinterSaleActivityEntry : PromotionEntry
{
    public Text textTime;

    protected override Text timeText{
        get { return textTime; }
    }

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionWinter.Instance;
        }
    }
}
