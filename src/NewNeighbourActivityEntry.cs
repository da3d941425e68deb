/*
 * Map entry button for PromotionNewNeighbour that passes only its promotion and serialized
 * countdown label to the PromotionEntry base.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class NewNeighbourActivityEntry : PromotionEntry {
    [SerializeField]
    private Text _timeText;

    protected override IPromotion _promotion {
        get { return PromotionNewNeighbour.Instance; }
    }

    protected override Text timeText {
        get { return _timeText; }
    }
}
