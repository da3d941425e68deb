/*
 * Ties a promotion entry to the PromotionHalloween singleton, gives its time label to the base
 * class, and destroys the entry once the promotion cannot show.
 */
using UnityEngine;
using UnityEngine.UI;

public class HalloweenGiftEntry : PromotionEntry
{
    [SerializeField] private Text _timeText;

    protected override IPromotion _promotion => PromotionBase<PromotionHalloween>.Instance;
    protected override Text timeText => this._timeText;

    public override void UpdateView()
    {
        if (!PromotionBase<PromotionHalloween>.Instance.CanShow)
        {
            base.DestroyEntry();
        }
    }
}
