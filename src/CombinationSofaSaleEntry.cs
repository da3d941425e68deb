/*
 * Entry button for the sofa sale; it gives its base the sofa promotion singleton and a serialized
 * countdown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombinationSofaSaleEntry : PromotionEntry
{
    [SerializeField]
    private Text _timeText;

    protected override IPromotion _promotion { get { return PromotionCombinationSofaSale.Instance; } }
    protected override Text timeText { get { return _timeText; } }
}
