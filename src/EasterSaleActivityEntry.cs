/*
 * Drives the Easter sale entry button. It binds the base entry's promotion and countdown text to
 * PromotionEaster. A click goes to the pre-open popup or the main sale panel, and the spine
 * animation is chosen from which sale tiers are bought.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.UI;
using Spine.Unity;

public class EasterSaleActivityEntry : PromotionEntry
{
   public SkeletonGraphic spine;

   public Text textTime;

   protected override IPromotion _promotion
   {
      get => PromotionEaster.Instance;
   }

   protected override Text timeText
   {
      get => textTime;
   }

   public override void OnClick()
   {
      // Clicks count only in the Stay state, and the pre-open check comes before CanShow, so a
      // pre-open promotion never opens the main panel from here.
      if (state != State.Stay)
      {
         return;
      }
      if (PromotionEaster.Instance.IsPreOpen)
      {
         PopupPanelManager.Current.ShowEasterSalePreOpenUI();
         return;
      }
      if (PromotionEaster.Instance != null && PromotionEaster.Instance.CanShow)
      {
         PromotionEaster.Instance.OpenMainUI("1", false);
      }
   }

   public override void UpdateView()
   {
      base.UpdateView();
      if (PromotionEaster.Instance != null && PromotionEaster.Instance.CanShow)
      {
         string activityId = PromotionEaster.Instance.controller == null ? "0" : PromotionEaster.Instance.controller.GetConfig().Id.ToString();
         if (activityId == "0")
         {
            return;
         }
         // Strike loops only when tiers 1, 2 and 3 are all recorded for this activity id;
         // otherwise still loops. DefaultMix 0 makes the switch instant.
         if (GameManager.Instance.User.HasGotSale(activityId,"1") && GameManager.Instance.User.HasGotSale(activityId,"2") && GameManager.Instance.User.HasGotSale(activityId,"3"))
         {
            spine.AnimationState.Data.DefaultMix = 0;
            spine.AnimationState.SetAnimation(0, "strike", true);
         }
         else
         {
            spine.AnimationState.Data.DefaultMix = 0;
            spine.AnimationState.SetAnimation(0, "still", true);
         }
      }
      else
      {
         // The entry removes itself once the promotion is gone or can't show.
         DestroyEntry();
      }
   }
}
