/*
 * Promotion entry button for the monkey box sale, binding the base entry to the
 * PromotionMonkeySaleBox singleton and its serialized countdown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonkeyBoxSaleEntry : PromotionEntry
{
    [SerializeField]
    private Text _timeText;
    private Text _timeText1;

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionMonkeySaleBox.Instance;
        }
    }

    protected override Text timeText
    {
        get
        {
            return _timeText;
        }
    }
}
