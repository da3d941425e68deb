/*
 * Shows a popup before the Easter sale opens. It counts down the pre-open time each frame, puts
 * the opening level into its description, and logs show and close events. It closes when the
 * countdown ends or the activity period becomes TimeUp or Closed.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class EasterSaleActivityPreopenUI : PopupPanel
{
   public Button confirmBtn;
   public Button closeBtn;
   
   public Text textTimeLeft;
   public UITextLanguage desText;
   
   private int _lastTimeLeft = -1;

   public void Close()
   {
      Tracker.Instance.TrackEasterSalPreOpen("2", PromotionEaster.Instance.controller.GetConfig().Id.ToString());
      PopupPanelManager.Current.HideEasterSalePreOpenUI(this, PopupPanelCloseType.Close);
      // Unregistering here stops later state changes from calling Close again.
      EventManager.UnregisterEvent("PromotionEaster.StateChanged", OnStateChanged);
   }

   protected override void Awake()
   {
      base.Awake();
      confirmBtn.onClick.AddListener(Close);
      closeBtn.onClick.AddListener(Close);
      
      EventManager.RegisterEvent("PromotionEaster.StateChanged", OnStateChanged);
   }
   
   private void Update()
   {
      // 同步倒计时
      int preOpenTimeLeft = PromotionEaster.Instance.GetPreOpenLeftTime();
      // The text is rewritten only when the value changes, and the -1 start forces the first
      // write.
      if (preOpenTimeLeft > 0)
      {
         if (_lastTimeLeft != preOpenTimeLeft)
         {
            textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, preOpenTimeLeft));
            _lastTimeLeft = preOpenTimeLeft;
         }
      }
      else
      {
         //预开启倒计时结束
         Close();
      }
   }

   protected override void OnShowEffectStart()
   {
      base.OnShowEffectStart();
      // The opening level is passed as the description's text argument.
      desText.arg = PromotionEaster.Instance.OpenLevel.ToString();
   }

   protected override void OnShowEffectDone()
   {
      base.OnShowEffectDone();
      Tracker.Instance.TrackEasterSalPreOpen("1", PromotionEaster.Instance.controller.GetConfig().Id.ToString());
   }

   /// <summary>
   /// 监听上层传来的活动状态改变事件
   /// 活动期为TimeUp或Closed时关闭界面
   /// </summary>
   private void OnStateChanged()
   {
      ActivityPeriod activityPeriod = ActivityManager.Instance.GetActivityPeriod(ActivityType.Feature_Easter_Sale);
      if (activityPeriod == ActivityPeriod.TimeUp || activityPeriod == ActivityPeriod.Closed)
      {
         Close();
      }
   }
}
