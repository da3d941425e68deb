/*
 * Forwards gameplay and purchase events to analytics helpers: FirebaseEventHelper, the game
 * manager's AdjustHelper, FacebookHelper and Tracker. It also keeps one-time flags in
 * MTPlayerPrefs. Init must run before purchase reporting starts, because it subscribes the two
 * purchase handlers; those handlers look up item prices or the user's purchase total before
 * reporting. Login turns DaysAfterInstall into a 1-based day and reports each milestone day once,
 * guarded by a saved flag per day. Instance is a lazily created shared object, while the flag
 * helpers and the day count are static.
 */
using QuabeRex;
using UnityEngine;

public class LogEventHelper
{
    /// <summary>
    /// 86400 seconds; the divisor that turns elapsed seconds into whole days in DaysAfterInstall.
    /// </summary>
    private const int _SECONDS_EACH_DAY = 1 * 60 * 60 * 24;

    private static LogEventHelper _instance;

    /// <summary>
    /// UTC second of the last Login call that got past the same-second check; starts at 0.
    /// </summary>
    private int _lastLoginCheckTime;

    /// <summary>
    /// Created on first access; nothing else assigns _instance.
    /// </summary>
    public static LogEventHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LogEventHelper();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Stores 1 under the key; IsEventComplete counts any nonzero value as complete and a missing
    /// key as 0.
    /// </summary>
    public static void SetEventComplete(string eventKey)
    {
        MTPlayerPrefs.SetInt(eventKey, 1);
    }

    public static bool IsEventComplete(string eventKey)
    {
        return MTPlayerPrefs.GetInt(eventKey, 0) != 0;
    }

    /// <summary>
    /// Whole days since install, rounded down, or 0 when the game manager or user is missing.
    /// Example: install time 1,000,000 and now 1,200,000 gives 200,000 / 86400 = 2.
    /// </summary>
    public static int DaysAfterInstall
    {
        get
        {
            int days = 0;
            if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.User != null)
            {
                int installTime = Singleton<GameManager>.Instance.User.InstallTime;
                int curTime = (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
                // Clamped so a clock earlier than the install time gives day 0 instead of a
                // negative count.
                int during = Mathf.Max(0, curTime - installTime);
                days = during / (_SECONDS_EACH_DAY);
            }
            return days;
        }
    }

    public void Init()
    {
        EventManager.RegisterEvent<bool>(PurchaseRecord.PurchaseRecordUpdateEvent, OnPurchaseRecordUpdate);
        EventManager.RegisterEvent<QuabeRex.Purchase.SolreTraPurchaseEvent, string, string, string>(QuabeRex.Purchase.SolreTraManager.PurchaseEvent, OnPurchase);
    }

    private void OnPurchaseRecordUpdate(bool isServerOverride)
    {
        if (Singleton<GameManager>.Instance == null)
        {
            return;
        }
        UserModel userInfo = Singleton<GameManager>.Instance.User;
        if (userInfo == null)
        {
            return;
        }

        // Sums the user's purchases from time 0 up to now and reports the total, rather than the
        // single purchase that triggered the update.
        long curTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
        int moneyCent = userInfo.GetPurchaseRMCount(0, (int)curTime);
        AccumulatedPay(moneyCent);
    }

    private void AccumulatedPay(int cent)
    {
        FirebaseEventHelper.AccumulatedPay(cent);
    }

    /// <summary>
    /// Acts only on Start and Succ, and only for configured items with a positive default price; an
    /// empty key, an unknown item or a free item is ignored. arg0 and arg1 are not read.
    /// </summary>
    private void OnPurchase(QuabeRex.Purchase.SolreTraPurchaseEvent purchaseEvent, string key, string arg0, string arg1)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        if (purchaseEvent == QuabeRex.Purchase.SolreTraPurchaseEvent.Start)
        {
            IGameIapItem iapItem = GameIAPConfig.Instance.GetIAPItemByKey(key);
            if (iapItem != null && iapItem.defaultPrice > 0)
            {
                FirebaseEventHelper.StartPurchase();
            }
        }
        else if (purchaseEvent == QuabeRex.Purchase.SolreTraPurchaseEvent.Succ)
        {
            IGameIapItem iapItem = GameIAPConfig.Instance.GetIAPItemByKey(key);
            if (iapItem != null && iapItem.defaultPrice > 0)
            {
                PaySuccess(iapItem);
            }
        }
    }

    /// <summary>
    /// Sends the same default price through two separate Firebase events.
    /// </summary>
    private void PaySuccess(IGameIapItem iapItem)
    {
        FirebaseEventHelper.PaySpecificValue(iapItem.defaultPrice);
        FirebaseEventHelper.Purchase(iapItem.defaultPrice);
    }

    public void AddFiveSteps()
    {
        FirebaseEventHelper.AddFiveSteps();
    }

    public void Login()
    {
        int curTimestamp = (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        // A second call within the same second returns early.
        if (_lastLoginCheckTime == curTimestamp)
        {
            return;
        }
        _lastLoginCheckTime = curTimestamp;
        // DaysAfterInstall is 0 on the install day, so day counts from 1. Example: 3 full days
        // after install gives day 4, a milestone.
        int day = DaysAfterInstall + 1;
        if (day == 2 || day == 4 || day == 7 || day == 14)
        {
            // One key per milestone, such as "LogEvent_Login_7"; once it is set, that milestone is
            // never reported again from this device's prefs.
            string flagKey = "LogEvent_Login_" + day;
            if (!IsEventComplete(flagKey))
            {
                FirebaseEventHelper.Login(day);
                // Adjust is skipped when no AdjustHelper exists, but the flag below is still set,
                // so Adjust never gets that milestone later.
                if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.AdjustHelper != null)
                {
                    Singleton<GameManager>.Instance.AdjustHelper.Login(day);
                }
                SetEventComplete(flagKey);
            }
        }
    }

    public void FirstLoginFacebookEvent()
    {
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.AdjustHelper != null)
        {
            Singleton<GameManager>.Instance.AdjustHelper.FirstLoginFacebookEvent();
        }
        FirebaseEventHelper.FirstLoginFacebookEvent();
    }

    public void ShowAds()
    {
        FirebaseEventHelper.ShowAds();
    }

    /// <summary>
    /// Requires the game manager and its AdjustHelper to exist, since both are used here without
    /// null checks.
    /// </summary>
    public void PassLevel(int level)
    {
        FacebookHelper.Instance.TrackPassLevel(level);
        Singleton<GameManager>.Instance.AdjustHelper.FirstPassLevel(level);
        FirebaseEventHelper.PassLevel(level);
    }

    /// <summary>
    /// Both cash methods log the change to Tracker, then report the resulting balance through
    /// CashReachedAmount.
    /// </summary>
    public void OnCashAdded(int addCount, TrackGotSource trackSource, int amountAfterChanged)
    {
        Tracker.Instance.TrackGotCash(addCount, trackSource, amountAfterChanged);
        FirebaseEventHelper.CashReachedAmount(amountAfterChanged);
    }

    public void OnCashReduced(int reduceCount, UseCashSourceType trackSource, string v3, int amountAfterChanged)
    {
        // The enum is passed to the tracker as its name string.
        Tracker.Instance.TrackUseCash(reduceCount, trackSource.ToString(), v3, amountAfterChanged);
        FirebaseEventHelper.CashReachedAmount(amountAfterChanged);
    }

    public void TrackSkinCustomize(string objectId, SkinCustomizePanelEntry entry, int chooseCount, int choosedSkinId, bool isSkinNew, bool isSkinChanged, bool isShow, string validSkins)
    {
        Tracker.Instance.TrackSkinCustomize(objectId, entry, chooseCount, choosedSkinId, isSkinNew, isSkinChanged, isShow, validSkins);
        // The furniture-change event fires only for a call that is not a show event and in which
        // the skin actually changed.
        if (!isShow && isSkinChanged)
        {
            FirebaseEventHelper.OnFurnitureChanged();
        }
    }

    public void OnAskForEnergyClicked()
    {
        FirebaseEventHelper.OnAskForEnergyClicked();
    }

    public void OnBuyEnergyClicked()
    {
        FirebaseEventHelper.OnBuyEnergyClicked();
    }

    public void LevelEndWithFailure()
    {
        FirebaseEventHelper.EnergyEqualZeroWhenLose();
    }

    /// <summary>
    /// Reports the same Firebase event as LevelEndWithFailure.
    /// </summary>
    public void LevelQuit()
    {
        FirebaseEventHelper.EnergyEqualZeroWhenLose();
    }
}
