/*
 * Entry icon for the Christmas sale, bound to PromotionChristmas. It loops a Spine animation that
 * reflects purchase state, or destroys itself when the promotion cannot show.
 */
using Spine.Unity;
using QuabeRex.Utils;
using UnityEngine.UI;
using UnityEngine;

public class ChristmasSaleActivityEntry : PromotionEntry
{
    [SerializeField] SkeletonGraphic _spine;
    [SerializeField] private Text _timeText;

    #region override

    protected override IPromotion _promotion => PromotionChristmas.Instance;
    protected override Text timeText => _timeText;
    public override void UpdateView()
    {
        if (PromotionChristmas.Instance != null && PromotionChristmas.Instance.CanShow)
        {
            // The "strike" loop plays only when gifts "1", "2" and "3" have all been bought; any
            // unbought gift gives "still".
            if (PromotionChristmas.Instance.HasPurchasedGift("1") && PromotionChristmas.Instance.HasPurchasedGift("2") &&
                PromotionChristmas.Instance.HasPurchasedGift("3"))
            {
                // A default mix of 0 makes the animation switch at once, with no crossfade.
                _spine.AnimationState.Data.DefaultMix = 0;
                _spine.AnimationState.SetAnimation(0, "strike", true);
            }
            else
            {
                _spine.AnimationState.Data.DefaultMix = 0;
                _spine.AnimationState.SetAnimation(0, "still", true);
            }
        }
        else
        {
            DestroyEntry();
        }
    }
    #endregion
}
