/*
 * Entry for the feature promotion with a timer text. Its UpdateView skips the base and destroys
 * the entry once the promotion can no longer show.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeatureGiftEntry : PromotionEntry
{
    [SerializeField] private Text _timeText = null;
    protected override IPromotion _promotion { get { return PromotionBase<PromotionFeature>.Instance; } }    protected override Text timeText { get { return _timeText; } }

    public override void UpdateView()
    {
        if (!PromotionBase<PromotionFeature>.Instance.CanShow)
            DestroyEntry();
    }
}
