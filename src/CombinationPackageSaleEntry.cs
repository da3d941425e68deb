/*
 * Sale entry that returns the PromotionCombinationPackageSale instance and the serialized time
 * label to the base PromotionEntry.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombinationPackageSaleEntry : PromotionEntry
{

    [SerializeField] private Text _timeText;
    
    protected override IPromotion _promotion
    {
        get
        {
            return PromotionCombinationPackageSale.Instance;
        }
    }

    protected override Text timeText
    {
        get { return _timeText; }
    }
}
