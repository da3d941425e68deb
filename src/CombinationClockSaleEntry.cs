/*
 * Sale entry that gives the base PromotionEntry the PromotionCombinationClockSale instance and the
 * serialized time label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombinationClockSaleEntry : PromotionEntry
{

    [SerializeField] private Text _timeText;
    
    protected override IPromotion _promotion
    {
        get
        {
            return PromotionCombinationClockSale.Instance;
        }
    }

    protected override Text timeText
    {
        get { return _timeText; }
    }
}
