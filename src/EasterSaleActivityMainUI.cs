/*
 * Shows the Easter sale panel with three buyable tiers and a fourth skin reward that is unlocked
 * by buying the first three. On show, InitGift reads the three IAP items and which tiers the user
 * already got, and UpdateView fills buttons, prices and reward slots. OnShowEffectDone then
 * animates progress from the stored lastPurchasedNum to the current count. A pay button sets
 * _currentIndex before Purchase, and the purchase callbacks use that index to match the item key
 * and pick the spinner. When the 2_3 progress animation completes, the fourth reward is granted
 * and the panel closes.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using CollectAwardsViewData = CollectAwardsView.CollectAwardsViewData;
using TrackEntry = Spine.TrackEntry;


public class EasterSaleActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
   public Button closeBtn;
   
   [Header("First")]
   public Button firstPayBtn;
   public GameObject firstPayObj;
   public GameObject firstAlreadyPayObj;
   public GameObject firstLoadingObj;
   public SystemAwardItemView[] firstRewardItemViews;
   
   [Header("Second")]
   public Button secondPayBtn;
   public GameObject secondPayObj;
   public GameObject secondAlreadyPayObj;
   public UITextLanguage secondPriceOff;
   public Text secondCurPriceText, secondOriginPriceText;
   public GameObject secondLoadingObj;
   public SystemAwardItemView[] secondRewardItemViews;
   public Text secondCoinsCountText;
   
   [Header("Third")]
   public Button thirdPayBtn;
   public GameObject thirdPayObj;
   public GameObject thirdAlreadyPayObj;
   public UITextLanguage thirdPriceOff;
   public Text thirdCurPriceText, thirdOriginPriceText;
   public GameObject thirdLoadingObj;
   public SystemAwardItemView[] thirdRewardItemViews;
   public Text thirdCoinsCountText;
   
   [Header("4th")]
   public SkeletonGraphic fourthPaySpine;
   public SkeletonGraphic progressSpine;
   
   [Header("Other")]
   public Button preViewBtn, previewSkinBtn;
   
   public Text leftTimeText;

   /// <summary>
   /// Degrees per second added to the visible spinner's z angle; the value is negative, so the
   /// spinner turns toward decreasing z.
   /// </summary>
   private float _loadingAngleSpeed = -200f;
   private string _source;

   private bool _purchasing;

   /// <summary>
   /// Tier being bought, from 1 to 3. Each pay button sets it before Purchase so the callbacks and
   /// the spinner refer to the same tier.
   /// </summary>
   private int _currentIndex = 1;

   private IGameIapItem _firstIapItem;
   private bool _isFirstPurchase;

   private IGameIapItem _secondIapItem;
   private bool _isSecondPurchase;

   private IGameIapItem _thirdIapItem;
   private bool _isThirdPurchase;

   private SystemAwardItem _fourthAwardItem;
   
   /// <summary>
   /// Starting at -1 makes the first Update always write the countdown text.
   /// </summary>
   private int _lastTimeLeft = -1;
   /// <summary>
   /// Number of tiers 1 to 3 already got, from 0 to 3, recomputed in InitGift; it is compared with
   /// the stored lastPurchasedNum to choose the progress animation.
   /// </summary>
   private int _purchasedNum;

   public void Close()
   {
      // Closing is refused while a purchase is pending. OnPurchaseFinished clears _purchasing
      // before calling this, so its Close goes through.
      if (!_purchasing && this != null && gameObject != null)
      {
         Tracker.Instance.TrackEasterSaleBox("4", _source, string.Empty, _purchasedNum.ToString(), PromotionEaster.Instance.controller.GetConfig().Id.ToString());
         PopupPanelManager.Current.HideEasterSaleMainUI(this, PopupPanelCloseType.Close);
      }
   }

   public void Purchase(IGameIapItem itemValue,bool isFree)
   {
      // Blocked during a pending purchase or while the panel animates in or out.
      if (_purchasing || IsShowingOrHiding())
      {
         return;
      }
      Tracker.Instance.TrackEasterSaleBox("2", _source, _currentIndex.ToString(), _purchasedNum.ToString(), PromotionEaster.Instance.controller.GetConfig().Id.ToString());
      // The free tier passes SolreTraResult.Succ where paid tiers pass None; the item, source and
      // listener are the same.
      if (isFree)
      {
         SolreTraManager.Instance.PurchaseItem(itemValue.iapId, PaySourceVia.EasterSaleBox.ToString(), this, SolreTraResult.Succ);
      }
      else
      {
         SolreTraManager.Instance.PurchaseItem(itemValue.iapId, PaySourceVia.EasterSaleBox.ToString(), this, SolreTraResult.None);
      }
   }

   public void OnPurchaseStarted(string key)
   {
      // Only the current tier's item id counts, so callbacks for other purchases leave the flag
      // and spinners alone.
      if (key == GetCurPurchaseItem().iapId)
      {
         _purchasing = true;
         SyncLoadingImgActive();
      }
   }

   public void OnPurchaseFinished(string key, SolreTraResult result)
   {
      // Unity's overloaded null check catches a destroyed panel whose callback arrives late.
      if (this == null || gameObject == null)
      {
         return;
      }
      if (key == GetCurPurchaseItem().iapId)
      {
         // Every result, successful or not, clears the pending state, shows the prompt and closes
         // the panel.
         _purchasing = false;
         firstLoadingObj.SetActive(false);
         secondLoadingObj.SetActive(false);
         thirdLoadingObj.SetActive(false);
         PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, GetCurPurchaseItem(), null, null));
         Close();
      }
   }
   
   protected override void Awake()
   {
      base.Awake();
      closeBtn.onClick.AddListener(Close);
      // Each handler sets _currentIndex before Purchase; only the first tier is bought as free.
      firstPayBtn.onClick.AddListener(() =>
      {
         if (_purchasing)
         {
            return;
         }
         _currentIndex = 1;
         Purchase(_firstIapItem,true);
      });
      secondPayBtn.onClick.AddListener(() =>
      {
         if (_purchasing)
         {
            return;
         }
         _currentIndex = 2;
         Purchase(_secondIapItem,false);
      });
      thirdPayBtn.onClick.AddListener(() =>
      {
         if (_purchasing)
         {
            return;
         }
         _currentIndex = 3;
         Purchase(_thirdIapItem,false);
      });
      preViewBtn.onClick.AddListener(OnClickPreview);
      previewSkinBtn.onClick.AddListener(OnClickPreview);
      // RefreshView rereads tier ownership whenever the promotion reports a purchase change;
      // OnDestroy removes this listener.
      EventManager.RegisterEvent("PromotionEaster.PurchaseStateChanged", RefreshView);
   }

   private void Update()
   {
      //设置loading图片旋转
      if (firstLoadingObj.activeSelf || secondLoadingObj.activeSelf || thirdLoadingObj.activeSelf)
      {
         Vector3 v3;
         if (firstLoadingObj.activeSelf)
         {
            v3 = firstLoadingObj.transform.localEulerAngles;
            v3.z += Time.deltaTime * _loadingAngleSpeed;
            firstLoadingObj.transform.localEulerAngles = v3;
         }
         else if (secondLoadingObj.activeSelf)
         {
            v3 = secondLoadingObj.transform.localEulerAngles;
            v3.z += Time.deltaTime * _loadingAngleSpeed;
            secondLoadingObj.transform.localEulerAngles = v3;
         }
         else
         {
            v3 = thirdLoadingObj.transform.localEulerAngles;
            v3.z += Time.deltaTime * _loadingAngleSpeed;
            thirdLoadingObj.transform.localEulerAngles = v3;
         }
      }
      //设置倒计时显示
      if (leftTimeText != null)
      {
         // The countdown text is rewritten only when the returned value changes. At zero or below
         // the panel closes, and Close is retried every frame while a pending purchase keeps it
         // open.
         int timeLeft = PromotionEaster.Instance.GetCurrentGiftLeftTime();
         if (timeLeft > 0)
         {
            if (_lastTimeLeft != timeLeft)
            {
               leftTimeText.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
               _lastTimeLeft = timeLeft;
            }
         }
         else
         {
            Close();
         }
      }
   }

   protected override void OnDestroy()
   {
      EventManager.UnregisterEvent("PromotionEaster.PurchaseStateChanged", RefreshView);
   }

   protected override void OnShowEffectStart()
   {
      base.OnShowEffectStart();
      string activityId = PromotionEaster.Instance.controller == null ? "0" : PromotionEaster.Instance.controller.GetConfig().Id.ToString();
      // If tier 4 is already got the sale is finished, so the panel closes at once.
      if (PromotionEaster.Instance == null || activityId == "0" || GameManager.Instance.User.HasGotSale(activityId,"4"))
      {
         Close();
         return;
      }
      _currentIndex = 1;
      // The tracking source comes from the show animation info and is passed to every
      // TrackEasterSaleBox call.
      _source = _popupPanelAnimInfo.trackV4;
      _purchasing = false;
      // The fourth reward is a fixed single skin item; its subType feeds the preview, and
      // ProgressSpineComplete grants it.
      _fourthAwardItem = new SystemAwardItem(SysteItemType.Skin,"BedroomBed_9",1);
      RefreshView();
      // With all three tiers bought, every button including close is disabled. The panel then
      // waits for the 2_3 progress animation, whose completion grants the reward and closes it.
      if (_isFirstPurchase && _isSecondPurchase && _isThirdPurchase)
      {
         ControlAllBtnState(false);
         preViewBtn.gameObject.SetActive(false);
      }
      else
      {
         ControlAllBtnState(true);
         preViewBtn.gameObject.SetActive(true);
      }
   }

   protected override void OnShowEffectDone()
   {
      base.OnShowEffectDone();
      if (PromotionEaster.Instance == null)
      {
         Close();
         return;
      }
      string activityId = PromotionEaster.Instance.controller == null ? "0" : PromotionEaster.Instance.controller.GetConfig().Id.ToString();
      Tracker.Instance.TrackEasterSaleBox("1", _source, string.Empty, _purchasedNum.ToString(), activityId);
      // strike_1 plays once and then still_2 loops only on the first show after the third tier is
      // bought; later shows loop still_2 directly.
      if (_purchasedNum == 3)
      {
         if ((PromotionEaster.Instance.userModel as EasterSaleActivityUserModel).lastPurchasedNum != 3)
         {
            fourthPaySpine.AnimationState.Data.DefaultMix = 0;
            fourthPaySpine.AnimationState.SetAnimation(0, "strike_1", false);
            fourthPaySpine.AnimationState.Data.DefaultMix = 0;
            fourthPaySpine.AnimationState.AddAnimation(0, "still_2", true,0);
         }
         else
         {
            fourthPaySpine.AnimationState.Data.DefaultMix = 0;
            fourthPaySpine.AnimationState.SetAnimation(0, "still_2", true);
         }
      }
      else
      {
         fourthPaySpine.AnimationState.Data.DefaultMix = 0;
         fourthPaySpine.AnimationState.SetAnimation(0, "still_1", true);
      }
      progressSpine.AnimationState.Data.DefaultMix = 0;
      // Example: with lastPurchasedNum 1 and _purchasedNum 2, 1_2 plays once and then still_2
      // loops. Going from 2 to 3 yields 2_3, which triggers the fourth reward.
      if (_purchasedNum == 0)
      {
         progressSpine.AnimationState.SetAnimation(0, "still_0", true);
      }
      else if (_purchasedNum > (PromotionEaster.Instance.userModel as EasterSaleActivityUserModel).lastPurchasedNum)
      {
         progressSpine.AnimationState.Data.DefaultMix = 0;
         progressSpine.AnimationState.SetAnimation(0, $"{_purchasedNum - 1}_{_purchasedNum}", false);
         progressSpine.AnimationState.Data.DefaultMix = 0;
         progressSpine.AnimationState.AddAnimation(0, $"still_{_purchasedNum}", true,0);
      }
      else if (_isFirstPurchase && _isSecondPurchase && _isThirdPurchase && activityId != "0" && !GameManager.Instance.User.HasGotSale(activityId,"4"))
      {
         progressSpine.AnimationState.Data.DefaultMix = 0;
         progressSpine.AnimationState.SetAnimation(0, $"2_3", false);
         progressSpine.AnimationState.Data.DefaultMix = 0;
         progressSpine.AnimationState.AddAnimation(0, $"still_3", true,0);
      }
      else
      {
         progressSpine.AnimationState.Data.DefaultMix = 0;
         progressSpine.AnimationState.SetAnimation(0, $"still_{_purchasedNum}", true);
      }
      (PromotionEaster.Instance.userModel as EasterSaleActivityUserModel).lastPurchasedNum = _purchasedNum;
      // Removing before adding keeps a single handler when the panel is shown again.
      progressSpine.AnimationState.Complete -= ProgressSpineComplete;
      progressSpine.AnimationState.Complete += ProgressSpineComplete;
   }

   public override bool CanEscape()
   {
      // Escape is refused during a purchase; otherwise the panel closes itself and the escape
      // counts as handled.
      if (!base.CanEscape() || _purchasing)
      {
         return false;
      }
      Close();
      return true;
   }
   
   #region 业务方法
   
   /// <summary>
   /// Runs on show and on each purchase-state event.
   /// </summary>
   private void RefreshView()
   {
      string activityPageId = PromotionEaster.Instance.controller != null ? PromotionEaster.Instance.controller.GetConfig().Id.ToString() : "0";
      if (GameManager.Instance.User.HasGotSale(activityPageId,"4"))
      {
         Close();
         return;
      }
      InitGift();
      UpdateView();
   }

   private void InitGift()
   {
      string activityPageId = PromotionEaster.Instance.controller == null ? "0" : PromotionEaster.Instance.controller.GetConfig().Id.ToString();
      _firstIapItem = PromotionEaster.Instance.FreeGift;
      _isFirstPurchase = GameManager.Instance.User.HasGotSale(activityPageId,"1");
      _secondIapItem = PromotionEaster.Instance.SecondGift;
      _isSecondPurchase = GameManager.Instance.User.HasGotSale(activityPageId,"2");
      _thirdIapItem = PromotionEaster.Instance.ThirdGift;
      _isThirdPurchase = GameManager.Instance.User.HasGotSale(activityPageId,"3");
      // Counts the bought tiers; for example, tiers 1 and 3 bought give 2.
      _purchasedNum = 0;
      if (_isFirstPurchase)
      {
         _purchasedNum++;
      }
      if (_isSecondPurchase)
      {
         _purchasedNum++;
      }
      if (_isThirdPurchase)
      {
         _purchasedNum++;
      }
   }

   private void OnClickPreview()
   {
      if (_purchasing || IsShowingOrHiding())
      {
         return;
      }
      Tracker.Instance.TrackEasterSaleBox("3", _source, "4", _purchasedNum.ToString(), PromotionEaster.Instance.controller.GetConfig().Id.ToString());
      List<string> skinsId = new List<string>();
      skinsId.Add(_fourthAwardItem.subType.ToString());
      // The preview's finish callback reopens the main panel only if the promotion can still show.
      // This panel is hidden with Goto instead of through Close, so the close tracking event is
      // not sent.
      HopEnvController.Current.StartPreviewSkins(true, skinsId, () =>
                                                               {
                                                                  if (PromotionEaster.Instance != null && PromotionEaster.Instance.CanShow)
                                                                  {
                                                                     PromotionEaster.Instance.OpenMainUI("1", false);
                                                                  }
                                                               }, "EasterSale", string.Empty);
      PopupPanelManager.Current.HideEasterSaleMainUI(this,PopupPanelCloseType.Goto);
   }
   
   private void UpdateView()
   {
      // Clearing the spinners and _purchasing here means a purchase-state event during a purchase
      // also ends the pending state.
      firstLoadingObj.SetActive(false);
      secondLoadingObj.SetActive(false);
      thirdLoadingObj.SetActive(false);
      _purchasing = false;
      
      if (_isFirstPurchase)
      {
         // Disabling the Button component only stops clicks; the bought marker replaces the pay
         // content.
         firstPayBtn.enabled = false;
         firstAlreadyPayObj.SetActive(true);
         firstPayObj.SetActive(false);
      }
      else
      {
         firstPayBtn.enabled = true;
         firstAlreadyPayObj.SetActive(false);
         firstPayObj.SetActive(true);
      }

      if (_isSecondPurchase)
      {
         secondPayBtn.enabled = false;
         secondAlreadyPayObj.SetActive(true);
         secondPayObj.SetActive(false);
      }
      else
      {
         secondPayBtn.enabled = true;
         secondAlreadyPayObj.SetActive(false);
         secondPayObj.SetActive(true);
      }
      string curPriceStr = SolreTraManager.Instance.PriceStringOfItem(_secondIapItem.iapId);
      secondCurPriceText.text = curPriceStr;
      string originPriceStr = _secondIapItem.originPriceString;
      // With no original price configured, the original price text repeats the current price.
      originPriceStr = string.IsNullOrEmpty(originPriceStr) ? curPriceStr : originPriceStr;
      secondOriginPriceText.text = originPriceStr;
      secondPriceOff.arg = _secondIapItem.GetOffStr();

      if (_isThirdPurchase)
      {
         thirdPayBtn.enabled = false;
         thirdAlreadyPayObj.SetActive(true);
         thirdPayObj.SetActive(false);
      }
      else
      {
         thirdPayBtn.enabled = true;
         thirdAlreadyPayObj.SetActive(false);
         thirdPayObj.SetActive(true);
      }
      string curPriceStr2 = SolreTraManager.Instance.PriceStringOfItem(_thirdIapItem.iapId);
      thirdCurPriceText.text = curPriceStr2;
      string originPriceStr2 = _thirdIapItem.originPriceString;
      originPriceStr2 = string.IsNullOrEmpty(originPriceStr2) ? curPriceStr2 : originPriceStr2;
      thirdOriginPriceText.text = originPriceStr2;
      thirdPriceOff.arg = _thirdIapItem.GetOffStr();
      //分别展示三档档位奖励
      int coins;
      ShowSystemRewardItemView(firstRewardItemViews, CheckIsGoodRewardsConfig(_firstIapItem, out coins, true));
      ShowSystemRewardItemView(secondRewardItemViews, CheckIsGoodRewardsConfig(_secondIapItem, out coins, false));
      secondCoinsCountText.text = coins.ToString();
      ShowSystemRewardItemView(thirdRewardItemViews, CheckIsGoodRewardsConfig(_thirdIapItem, out coins, false));
      thirdCoinsCountText.text = coins.ToString();
      //第4档动画
      progressSpine.AnimationState.Data.DefaultMix = 0;
      // Progress starts from the stored lastPurchasedNum, the state before this show;
      // OnShowEffectDone then animates to the current count.
      progressSpine.AnimationState.SetAnimation(0, $"still_{(PromotionEaster.Instance.userModel as EasterSaleActivityUserModel).lastPurchasedNum}", true);
      //顶部两个选择框的动画
      fourthPaySpine.AnimationState.Data.DefaultMix = 0;
      if ((PromotionEaster.Instance.userModel as EasterSaleActivityUserModel).lastPurchasedNum == 3)
      {
         fourthPaySpine.AnimationState.SetAnimation(0, "still_2", true);
      }
      else
      {
         fourthPaySpine.AnimationState.SetAnimation(0, "still_1", true);
      }
   }

   /// <summary>
   /// 检查当前iapValue的生效奖励项配置是否符合基本规定（免费礼包直接返回全部奖励项，其他必须存在金币）
   /// 如果通过检查返回一个不包含金币奖励项的奖励项列表，并且将coinsValue置为当前iap的当前金币奖励量
   /// 如果未通过检查返回null，不保证这种情况下coinValue被赋值
   /// </summary>
   private List<SystemAwardItem> CheckIsGoodRewardsConfig(IGameIapItem iapValue, out int coinsValue, bool isFree)
   {
      // Example: awards Diamond 50, item X and Diamond 30 give coinsValue 50 and a list of X and
      // Diamond 30. A Diamond is taken out only while coinsValue is still at or below zero.
      coinsValue = -1;
      if (iapValue.awardItems.Count <= 0)
      {
         MTDebug.LogError($"当前iap ： {iapValue.iapId} 在表格中尚未配置对应的奖励");
         return null;
      }
      if (isFree)
      {
         // The free tier returns the configured list itself, Diamond items included.
         return iapValue.awardItems;
      }
      List<SystemAwardItem> result = new List<SystemAwardItem>();
      foreach (var item in iapValue.awardItems)
      {
         if ((item.type == SysteItemType.Diamond) && (coinsValue <= 0)) //取配置表中对应组的第一个金币项；同一组不存在多于一个有效金币项
         {
            coinsValue = item.num;
         }
         else
         {
            result.Add(item);
         }
      }
      if (coinsValue == 0)
      {
         MTDebug.LogError($"当前iap：{iapValue.iapId} 在表格中没有在奖励项配置金币项或者配置的金币数为0，但是该iap奖励必须具备金币奖励配置");
         return null;
      }
      if (result.Count <= 0)
      {
         MTDebug.LogError($"当前iap：{iapValue.iapId} 在表格中配置了只有金币的奖励项，无法正常展示其他道具项，请检查");
         return null;
      }
      return result;
   }

   /// <summary>
   /// 将rewardsValue中的奖励项分别填充到itemViewsValue中，保证奖励项和itemViews中项的顺序一致
   /// </summary>
   private void ShowSystemRewardItemView(SystemAwardItemView[] itemViewsValue, List<SystemAwardItem> rewardsValue)
   {
      // All views are hidden first. With 2 rewards and 4 views, only views 0 and 1 end up shown,
      // and rewards beyond the view count are dropped.
      for (int i = 0; i < itemViewsValue.Length; i++)
      {
         itemViewsValue[i].gameObject.SetActive(false);
      }
      for (int i = 0; i < rewardsValue.Count && i < itemViewsValue.Length; i++)
      {
         SystemAwardItemView itemView = itemViewsValue[i];
         itemView.UpdateView(rewardsValue[i]);
         itemView.gameObject.SetActive(true);
      }
   }

   private IGameIapItem GetCurPurchaseItem()
   {
      if (_currentIndex == 1)
      {
         return _firstIapItem;
      }
      if (_currentIndex == 2)
      {
         return _secondIapItem;
      }
      if (_currentIndex == 3)
      {
         return _thirdIapItem;
      }
      // Any index outside 1 to 3 falls back to the first item.
      return _firstIapItem;
   }
   
   private void SyncLoadingImgActive()
   {
      firstLoadingObj.SetActive(false);
      secondLoadingObj.SetActive(false);
      thirdLoadingObj.SetActive(false);
      if (_currentIndex == 1)
      {
         firstLoadingObj.SetActive(true);
      }
      else if (_currentIndex == 2)
      {
         secondLoadingObj.SetActive(true);
      }
      else if (_currentIndex == 3)
      {
         thirdLoadingObj.SetActive(true);
      }
   }

   private void ControlAllBtnState(bool enableValue)
   {
      // Covers the close and both preview buttons as well.
      closeBtn.enabled = enableValue;
      firstPayBtn.enabled = enableValue;
      secondPayBtn.enabled = enableValue;
      thirdPayBtn.enabled = enableValue;
      preViewBtn.enabled = enableValue;
      previewSkinBtn.enabled = enableValue;
   }
   
   #endregion

   #region spine回调
   private void ProgressSpineComplete(TrackEntry entry)
   {
      //进度条2_3动画播完，奖励，关闭界面
      if (entry.animation.Name.Contains("2_3"))
      {
         List<SystemAwardItem> list = new List<SystemAwardItem>();
         _fourthAwardItem.trackSource = TrackGotSource.EasterSale;
         list.Add(_fourthAwardItem);
         // Close runs first, but the grant below still follows in this call: tier 4 is recorded
         // and tracked, the model is marked completed, and the collect view shows the skin.
         Close();
         int saleId = (PromotionEaster.Instance.controller != null) ? PromotionEaster.Instance.controller.GetConfig().Id : 0;
         // With no controller the id is 0, so recording and tracking are skipped, but the model is
         // still completed and the reward view shown.
         if (saleId != 0)
         {
            GameManager.Instance.User.UpdateHasGotSaleItem(saleId.ToString(),"4");
            Tracker.Instance.TrackEasterSaleGift("4", PromotionEaster.Instance.alreadyGetCount.ToString(),
                                                 PromotionEaster.Instance.GetCurrentGiftLeftTime().ToString());
         }
         PromotionEaster.Instance.userModel.SetCompleted();
         CollectAwardsViewData data = new CollectAwardsViewData(list, RewardBoxSourceType.EasterSale, null, string.Empty, true,string.Empty
         ,string.Empty,string.Empty,true);
         PopupPanelManager.Current.ShowCollectAwardsView(data);
      }
   }
   #endregion
}
