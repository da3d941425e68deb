/*
 * Configures the spring-sale promotion with three IAP gifts, its entry, main and pre-open UI types
 * and its event name. CanShow is always false, the pre-open and open status refreshes are empty
 * overrides, the gift left time is reported as -1 and auto popup is declined. A start cutscene can
 * play once per user. _playingStartCutscenePath tracks the one in flight, and the cutscene-finish
 * handler marks it played on the user model and fires the state-change event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Purchase;

public class PromotionSpring : PromotionBase<PromotionSpring>
{
    public const bool DISABLE_SPRING_TREE_MODULE = true;
    public const string EVENT_STATE_CHANGED = "PromotionSpring.StateChanged";
    public const string IAP_KEY_GIFT_APPLE = "com.matchington.mansion.springsale199";
    public const string IAP_KEY_GIFT_CHERRY = "com.matchington.mansion.springsale499";
    public const string IAP_KEY_GIFT_CACAO = "com.matchington.mansion.springsale999";

    /// <summary>
    /// Path of the start cutscene in flight. Empty or null means none; Reset leaves it empty and
    /// completion leaves it null.
    /// </summary>
    private string _playingStartCutscenePath = string.Empty;

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT_APPLE, IAP_KEY_GIFT_CHERRY, IAP_KEY_GIFT_CACAO };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(SpringSaleActivityEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/SpringSale/SpringSaleEntry.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(SpringSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return typeof(SpringSaleActivityPreopenUI);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Spring_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    public override bool CanShow
    {
        get
        {
            return false;
        }
    }

    protected override void RefreshPreopenStatus()
    {
    }

    protected override void RefreshOpenStatus()
    {
    }

    public override int GetCurrentGiftLeftTime()
    {
        return -1;
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
    }

    protected override bool BeforeCheckAutoPopupMainUI()
    {
        return false;
    }

    private bool TryPlayStartCutscene()
    {
        SpringSaleActivityUserModel ui = userModel as SpringSaleActivityUserModel;
        // Plays only while open, with no start cutscene already tracked, a spring user model
        // present and the cutscene not yet played.
        if (IsOpen && string.IsNullOrEmpty(_playingStartCutscenePath) && ui != null && !ui.playedSaleStartCutscene)
        {
            string cutscenePath = GetStartCutscenePath();
            if (!string.IsNullOrEmpty(cutscenePath))
            {
                CinemaDirector.Cutscene cutscene = CutsceneManager.Current.Play(GetStartCutscenePath(), CutsceneStartType.Event, true, false);
                if (cutscene != null)
                {
                    _playingStartCutscenePath = cutscenePath;
                    // The path is stored and the finish listener added only when Play returns a
                    // cutscene. A null result returns false with nothing registered.
                    EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneCompleted);
                }
                return cutscene != null;
            }
        }
        return false;
    }

    private void OnCutsceneCompleted(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        string path = cutscene.path;
        SpringSaleActivityUserModel ui = userModel as SpringSaleActivityUserModel;
        // Finishes of other cutscenes are ignored and leave the listener registered.
        if (ui == null || string.IsNullOrEmpty(path) || path != _playingStartCutscenePath)
        {
            return;
        }

        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneCompleted);
        _playingStartCutscenePath = null;
        ui.playedSaleStartCutscene = true;
        FireStateChangeEvent();
    }

    private string GetStartCutscenePath()
    {
        string cutsceneName = SpringSaleCutsceneConf.Instance.GetStartCutsceneName(Singleton<GameManager>.Instance.User.CurrentMap);
        // A null or empty name from the config for the current map yields null, which makes
        // TryPlayStartCutscene skip playing.
        return string.IsNullOrEmpty(cutsceneName) ? null : string.Format("Assets/Art/AbResources/Activity/SpringSale/Cutscenes/{0}.prefab", cutsceneName);
    }

    protected override void Reset()
    {
        base.Reset();
        _playingStartCutscenePath = string.Empty;
    }
}
