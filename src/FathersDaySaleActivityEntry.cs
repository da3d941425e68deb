/*
 * Binds the base promotion entry to the Father's Day sale singleton and to its serialized
 * countdown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FathersDaySaleActivityEntry : PromotionEntry
{
    [SerializeField]
    private Text _timeText;

    protected override IPromotion _promotion
    {
        get { return PromotionBase<PromotionFathersDaySale>.Instance; }
    }

    protected override Text timeText
    {
        get { return _timeText; }
    }
}
