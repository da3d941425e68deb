/*
 * Lets the summer sale map entry use the base PromotionEntry behaviour, by handing it this entry's
 * time label and the PromotionSummer instance to read from.
 */
using UnityEngine;
using UnityEngine.UI;
using Tracking;

public class SummerSaleActivityEntry : PromotionEntry
{
    public Text textTime;
    protected override Text timeText
    {
        get
        {
            return textTime;
        }
    }

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionSummer.Instance;
        }
    }
}
