/*
 * Ties the spring promotion instance and a serialized countdown Text to the PromotionEntry base
 * class.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpringSaleActivityEntry : PromotionEntry {

    [SerializeField]
    private Text _timeText;
    protected override IPromotion _promotion {
        get { return PromotionBase<PromotionSpring>.Instance; }
    }

    protected override Text timeText {
        get { return _timeText; }
    }
}
