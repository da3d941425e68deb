/*
 * Configures the save-money promotion with one IAP gift, its entry and main UI types and its event
 * name, and decides when its main UI pops up on its own. A pending fly score on the controller
 * comes first: the entry animates it and then clears it to zero, and only after that can the
 * period checks pass. Each reached period target pops the main UI once at its stage, with a tag on
 * the user model stopping repeats. Otherwise stage 0 is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex;
using QuabeRex.Utils;

public class PromotionSaveMoney : PromotionBase<PromotionSaveMoney>
{
    public const string EVENT_STATE_CHANGED = "SaveMoneyActivity.StateChange";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.savingpot499";

    public IGameIapItem Gift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_GIFT);
        }
    }

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(SaveMoneyActivityEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/PiggyBank/PiggyBankEntry.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(SaveMoneyActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.SaveMoney_B;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    #region NFASTEC
    /// <summary>
    /// Returns true while the entry is animating or when it starts the fly-score animation. Returns
    /// false when there is no entry or nothing to animate. The animation callback resets the score
    /// so later checks can pass.
    /// </summary>
    protected override bool BeforeCheckAutoPopupMainUI()
    {
        if (SaveMoneyActivityEntry.Instance == null)
        {
            return false;
        }

        if (SaveMoneyActivityEntry.Instance.isPlayingAnim)
        {
            return true;
        }

        //进落星动画
        if (CanShow && GetFlyScore() != 0)
        {
            SaveMoneyActivityEntry.Instance.ShowAnimation(GetFlyScore(), () => { SetFlyScore(0); });
            return true;
        }
        return false;
    }

    protected override void RefreshNeedAutoShowMainUI()
    {
        // Until the opening cutscene is triggered, neither the period flags nor the base refresh
        // run.
        if (!((SaveMoneyActivityUserModel)userModel).isOpenCutsceneTriggered)
        {
            return;
        }

        // A reached period that has not yet auto-shown forces the auto-show flag. The base rule
        // applies only when neither period qualifies.
        if (GetIsSecondPeriodArrive())
        {
            _isNeedAutoShowPromotioinMainUI = true;
        }
        else if (GetIsFirstPeriodArrive())
        {
            _isNeedAutoShowPromotioinMainUI = true;
        }
        else
        {
            base.RefreshNeedAutoShowMainUI();
        }
    }

    protected override bool TryAutoShowPromotionMainUI()
    {
        // Tried in the order second, first, stage 0. Example: both targets are reached and neither
        // has shown, so stage 2 pops and sets secondAutoShowTag. The first period then never
        // qualifies, because secondTargetArrive is true.
        if (GetIsSecondPeriodArrive())
        {
            if (PopupPanelManager.Current.ShowSaveMoneyMainUI(Gift, 2, "AutoPop", true))
            {
                ((SaveMoneyActivityUserModel)userModel).secondAutoShowTag = true;
                return true;
            }
        }
        if (GetIsFirstPeriodArrive())
        {
            if (PopupPanelManager.Current.ShowSaveMoneyMainUI(Gift, 1, "AutoPop", true))
            {
                ((SaveMoneyActivityUserModel)userModel).firstAutoShowTag = true;
                return true;
            }
        }
        if (PopupPanelManager.Current.ShowSaveMoneyMainUI(Gift, 0, "AutoPop", true))
        {
            return true;
        }
        return false;
    }

    private int GetFlyScore()
    {
        return ((SaveMoneyActivityController)controller).FlyScore;
    }

    private void SetFlyScore(int scoreValue)
    {
        ((SaveMoneyActivityController)controller).FlyScore = scoreValue;
    }

    private bool GetIsSecondPeriodArrive()
    {
        return GetFlyScore() == 0 && userModel != null && ((SaveMoneyActivityUserModel)userModel).secondTargetArrive && !((SaveMoneyActivityUserModel)userModel).secondAutoShowTag;
    }

    private bool GetIsFirstPeriodArrive()
    {
        // The first-period popup is suppressed once the second target is reached or has shown, so
        // stage 1 cannot follow stage 2.
        return GetFlyScore() == 0 && userModel != null && ((SaveMoneyActivityUserModel)userModel).firstTargetArrive && !((SaveMoneyActivityUserModel)userModel).firstAutoShowTag && !((SaveMoneyActivityUserModel)userModel).secondTargetArrive && !((SaveMoneyActivityUserModel)userModel).secondAutoShowTag;
    }
    #endregion
}
