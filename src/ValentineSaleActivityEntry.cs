/*
 * Promotion entry icon for the Valentine sale: it gives the base class its countdown Text and the
 * PromotionValentine singleton as its promotion.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValentineSaleActivityEntry : PromotionEntry
{
    public Text textTime;
    private IPromotion _cachedPromotion;

    protected override Text timeText{
        get { return textTime; }
    }

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionValentine.Instance;
        }
    }
}
