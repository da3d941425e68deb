/*
 * Sends Firebase Analytics events for purchases, spending milestones, logins, levels, energy and
 * other player actions. Init checks the Firebase dependencies asynchronously and sets the shared
 * `_isFirebaseAvailable` flag. Until that flag is set, both SendEvent overloads drop every event.
 * Events that should go out only once are guarded by an IsEventComplete check on a per-milestone
 * key and marked with SetEventComplete after sending. Purchase is the main entry point: it logs
 * the amount and then runs the first-day, first-seven-days and purchase-count checks in that
 * order.
 */
using Firebase;
using Firebase.Analytics;

using UnityEngine;

using System;

public class FirebaseEventHelper
{
    /// <summary>
    /// Stays false until the Init continuation sees `DependencyStatus.Available`, so events sent
    /// before then are lost rather than queued.
    /// </summary>
    static bool _isFirebaseAvailable = false;

    private static void SendEvent(string key)
    {
        if (_isFirebaseAvailable)
        {
            FirebaseAnalytics.LogEvent(key);
        }
    }

    /// <summary>
    /// Logs an event with one numeric parameter; Purchase uses it to attach the dollar amount.
    /// </summary>
    private static void SendEvent(string key, string parameter, double value)
    {
        if (_isFirebaseAvailable)
        {
            FirebaseAnalytics.LogEvent(key, parameter, value);
        }
    }

    /// <summary>
    /// Needs to be called before any event can be sent; the result arrives in the continuation, not
    /// when this method returns.
    /// </summary>
    public static void Init()
    {
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
           
            var dependencyStatus = task.Result;
            
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                // Collection is turned on only after the dependency check passes, and the gate
                // flag is raised only after that.
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

                _isFirebaseAvailable = true;
            }
            else
            {
                // Firebase Unity SDK is not safe to use here.
                
            }
        });
    }




    /// <summary>
    /// 累计支付达到$10，20，50和$100，分别发送spend10，spend20，spend50和spend100
    /// </summary>
    public static void AccumulatedPay(int cent)
    {
        // Thresholds in whole dollars, in ascending order, which the early break below depends on.
        int[] accumulatedMoney = new int[] { 10, 20, 50, 100 };

        // Converts the cent total to dollars; for example 2500 cents becomes 25.0.
        float dollars = cent / 100.0f;

        string eventInfo = "FirebaseEventHelper.AccumulatedPay";

        for (int i = 0; i < accumulatedMoney.Length; i++)
        {
            int accumulatedMon = accumulatedMoney[i];

            // With 25.0 dollars, 10 and 20 pass and send spend10 and spend20, then 50 fails and
            // the loop stops.
            if (dollars >= accumulatedMon)
            {
                // The guard key looks like "FirebaseEventHelper.AccumulatedPay_$20", one per
                // threshold, so each spendN event goes out at most once.
                string eventInfoKey = string.Format("{0}_${1}", eventInfo, accumulatedMon);

                if (LogEventHelper.IsEventComplete(eventInfoKey) == false)
                {
                    string eventKey = string.Format("spend{0}", accumulatedMon);

                    SendEvent(eventKey);

                    LogEventHelper.SetEventComplete(eventInfoKey);
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// 购买$9.99，$19.99， $49.99， $99.99
    /// </summary>
    public static void PaySpecificValue(float cent)
    {
        // Price points in dollars; a purchase matches at most one of them.
        float[] speValues = new float[] { 9.99f, 19.99f, 49.99f, 99.99f };

        float dollars = cent / 100.0f;

        string eventInfo = "FirebaseEventHelper.PaySpecificValue";

        for (int i = 0; i < speValues.Length; i++)
        {
            float speVal = speValues[i];

            // The dollar value must lie within float.Epsilon of a listed price for this branch to
            // run.
            if (Mathf.Abs(dollars - speVal) <= float.Epsilon)
            {
                string eventInfoKey = string.Format("{0}_${1}", eventInfo, speVal);

                if (LogEventHelper.IsEventComplete(eventInfoKey) == false)
                {
                    // For example, 19.99 printed with a dot becomes "19_99", which gives the event
                    // name buy19_99.
                    string valStr = speVal.ToString().Replace('.', '_');
                    string eventKey = string.Format("buy{0}", valStr);

                    SendEvent(eventKey);

                    LogEventHelper.SetEventComplete(eventInfoKey);
                }

                // Stops after the first match whether or not the event was already sent.
                break;
            }
        }
    }

    /// <summary>
    /// Always logs AddStepFive, then also counts the use for the first-three-days events.
    /// </summary>
    public static void AddFiveSteps()
    {
        string key = "AddStepFive";

        SendEvent(key);

        AddFiveStepsInFirstThreeDays();
    }

    private static void AddFiveStepsInFirstThreeDays()
    {
        // Days 0, 1 and 2 after install count as the first three days; any other value skips the
        // counter.
        int days = LogEventHelper.DaysAfterInstall;

        if (days <= 2 && days >= 0)
        {
            string key = "FirebaseEventHelper.addFiveStepsTimes";

            // The counter is kept across sessions in MTPlayerPrefs and only grows inside the
            // three-day window.
            int times = MTPlayerPrefs.GetInt(key, 0);

            ++times;

            MTPlayerPrefs.SetInt(key, times);

            // Only the 3rd and 5th uses send an event, for example AddStepFive_3_3Days; other
            // counts send nothing.
            if (times == 3 || times == 5)
            {
                string eventKey = string.Format("AddStepFive_{0}_3Days", times);

                SendEvent(eventKey);
            }
        }
    }

    /// <summary>
    /// 玩家第二天，第三天等，如第四天的 Day4
    /// </summary>
    public static void Login(int day)
    {
        // Only days 2, 4, 7 and 14 produce an event, for example Day4; every other day returns
        // early.
        if (day != 2 && day != 4 && day != 7 && day != 14)
        {
            return;
        }

        string key = "Day" + day;

        SendEvent(key);
    }

    /// <summary>
    /// 初始登录游戏后，如果此账号不是Facebook账号，那么就绑定Facebook账号之后
    /// </summary>
    public static void FirstLoginFacebookEvent()
    {
        string key = "Facebook_login";

        SendEvent(key);
    }

    /// <summary>
    /// 界面内广告可以展示
    /// </summary>
    public static void ShowAds()
    {
        string key = "Monetize";

        SendEvent(key);
    }

    /// <summary>
    /// 在指定关卡：15，20，50，75，100，125或150直接进入的玩家，每个关卡相应发送PassLevel_15，…，和PassLevel_150事件。
    /// </summary>
    public static void PassLevel(int level)
    {
        // Only an exact match on one of these levels sends an event, for example PassLevel_50.
        int[] levels = new int[] { 15, 20, 50, 75, 100, 125, 150 };

        foreach (int l in levels)
        {
            if (level == l)
            {
                string key = "PassLevel_" + l;

                SendEvent(key);

                break;
            }
        }
    }

    /// <summary>
    /// 刷卡后.金额cent
    /// </summary>
    public static void Purchase(float cent)
    {
        // A zero or negative amount sends nothing and skips all follow-up checks.
        if (cent > 0)
        {
            // For example, 499 cents gives an amount of 4.99 dollars.
            double amount = cent / 100.0;

            string key = "Purchase";

            SendEvent(key, "amount", amount);

            int days = LogEventHelper.DaysAfterInstall;

            PurchaseInFirstDay(amount, days);

            PurchaseInFirstSevenDays(days);

            PurchasTimes();
        }
    }

    /// <summary>
    /// Sends on every purchase made on install day 0, with the amount, and has no once-only guard.
    /// </summary>
    private static void PurchaseInFirstDay(double dollars, int daysAfterInstall)
    {
        if (daysAfterInstall == 0)
        {
            string key = "purchase_1day";

            SendEvent(key, "amount", dollars);
        }
    }

    private static void PurchaseInFirstSevenDays(int daysAfterInstall)
    {
        string firstKey = "FirebaseEventHelper.PurchaseInFirstSevenDays";

        string key = "purchase_7days";

        // Once this has fired, it never fires again, even for later purchases inside the window.
        if (LogEventHelper.IsEventComplete(firstKey))
        {
            return;
        }

        // Days 0 through 6 count as the first seven days; a purchase later than that leaves the
        // flag unset.
        if (daysAfterInstall <= 6 && daysAfterInstall >= 0)
        {
            SendEvent(key);

            LogEventHelper.SetEventComplete(firstKey);
        }
    }

    /// <summary>
    /// The first purchase sends Purchaser, the second sends Purchase_frequency, and third and later
    /// purchases send nothing.
    /// </summary>
    private static void PurchasTimes()
    {
        string firstKey = "FirebaseEventHelper.Purchaser_Once";

        string key = null;

        if (LogEventHelper.IsEventComplete(firstKey) == false)
        {
            key = "Purchaser";

            LogEventHelper.SetEventComplete(firstKey);
        }
        else
        {
            firstKey = "FirebaseEventHelper.Purchaser_Twice";

            if (LogEventHelper.IsEventComplete(firstKey) == false)
            {
                key = "Purchase_frequency";

                LogEventHelper.SetEventComplete(firstKey);
            }
        }

        // `key` stays null when both flags are already set, which skips the send.
        if (string.IsNullOrEmpty(key) == false)
        {
            SendEvent(key);
        }
    }
    

    /// <summary>
    /// 玩家点击进入刷卡
    /// </summary>
    public static void StartPurchase()
    {
        string key = "Purchase_click";

        SendEvent(key);
    }

    /// <summary>
    /// 达到cash的数量
    /// </summary>
    public static void CashReachedAmount(int cash)
    {
        string firstKey = "FirebaseEventHelper.CashReachedAmount_";

        // Thresholds and event names are parallel arrays matched by index, so they must stay the
        // same length and order.
        int[] cashes = new int[] { 6000, 10000 };

        string[] keys = new string[] { "reach_6000_coins", "reach_10000_coins" };

        for (int i = 0; i < cashes.Length; i++)
        {
            int cashTmp = cashes[i];

            // The cash must exceed the threshold strictly, and both thresholds are checked; for
            // example, 12000 can send both events in one call.
            if (cash > cashTmp && LogEventHelper.IsEventComplete(firstKey + cashTmp) == false)
            {
                string key = keys[i];

                SendEvent(key);

                LogEventHelper.SetEventComplete(firstKey + cashTmp);
            }
        }
    }

    /// <summary>
    /// 玩家在MobileTycoon内使用家具总数
    /// </summary>
    public static void OnFurnitureChanged()
    {
        string key = "furniture";

        SendEvent(key);
    }

    /// <summary>
    /// 玩家请求赠送礼物
    /// </summary>
    public static void OnAskForEnergyClicked()
    {
        string key = "ask_lives";

        SendEvent(key);
    }

    /// <summary>
    /// 当玩家点击Buy Energy的购买按钮
    /// </summary>
    public static void OnBuyEnergyClicked()
    {
        string key = "refill_lives_click";

        SendEvent(key);
    }

    /// <summary>
    /// 挑战关卡失败的时候从本地获取的生命值残留
    /// </summary>
    public static void EnergyEqualZeroWhenLose()
    {
        // Does nothing while the game manager or its user is missing.
        if (GameManager.Instance != null && GameManager.Instance.User != null)
        {
            int energy = GameManager.Instance.User.EnergyStatus.Energy;

            // Sends only when the remaining energy is zero or below at the moment of losing.
            if (energy <= 0)
            {
                string key = "refill_lives";

                SendEvent(key);
            }
        }
    }
}
