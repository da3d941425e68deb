/*
 * Map entry for PromotionNewYear. It gives PromotionEntry its promotion and countdown label, and
 * removes itself with DestroyEntry on UpdateView once CanShow is false.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class NewYearGiftEntry : PromotionEntry {
    [SerializeField]
    private Text _timeText;

    protected override IPromotion _promotion {
        get { return PromotionNewYear.Instance; }
    }

    protected override Text timeText {
        get { return _timeText; }
    }

    public override void UpdateView() {
        if (!PromotionNewYear.Instance.CanShow) {
            DestroyEntry();
        }
    }
}
