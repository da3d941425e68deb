/*
 * Per-user Easter sale state that adds lastPurchasedNum to the base promotion model's JSON save
 * and load.
 */
using QuabeRex.Utils;

public class EasterSaleActivityUserModel : PromotionActivityUserModelBase
{
   //上一次购买状态，用于弹窗时同步进度条状态
   public int lastPurchasedNum=0;
   
   public override MTJSONObject SerializeToJson(bool clear = false)
   {
      // Once closed with its close cutscene triggered, the base serializes with clear and
      // lastPurchasedNum is left out.
      MTJSONObject jsonData = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
      if (!isClosed || !isCloseCutsceneTriggered)
      {
         jsonData.Add("lastPurchasedNum", lastPurchasedNum);
      }
      return jsonData;
   }

   public override void DeserializeFromJson(MTJSONObject data)
   {
      base.DeserializeFromJson(data);
      if (data != null)
      {
         // A missing key reads as 0, and null data resets the model.
         lastPurchasedNum = data.GetInt("lastPurchasedNum", 0);
      }
      else
      {
         Reset();
      }
   }

   public override void Reset()
   {
      base.Reset();
      lastPurchasedNum = 0;
   }
}
