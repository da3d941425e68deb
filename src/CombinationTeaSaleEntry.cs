/*
 * Entry button for the tea sale; it gives its base the tea promotion singleton and a serialized
 * countdown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombinationTeaSaleEntry : PromotionEntry
{
    [SerializeField]
    private Text _timeText;

    protected override IPromotion _promotion { get { return PromotionCombinationTeaSale.Instance; } }
    protected override Text timeText { get { return _timeText; } }
}
