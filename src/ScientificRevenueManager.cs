/*
 * Wraps the Scientific Revenue SDK for the game: it decides whether the player takes part, starts
 * and stops the SDK session, and forwards game state, wallet changes, purchases and payment-wall
 * views to it. Membership is a tri-state flag cached in a static field and stored in PlayerPrefs.
 * Init starts the session, and startScientificRevenueSession builds the session from the current
 * user and sends a first snapshot through InitDate. It also attaches an instance of this class to
 * the SDK object so game events keep the snapshot current. Every static wrapper returns without
 * effect while no session exists, so callers need no checks of their own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScientificRevenuePlugin;
using ScientificRevenuePlugin.ScientificRevenuePurchase;
using UnityEngine.Purchasing;
using QuabeRex;


public class ScientificRevenueManager : MonoBehaviour
{
    /// <summary>
    /// Tri-state cache: 0 means not read yet, 1 means the player takes part, -1 means the player
    /// does not.
    /// </summary>
    static int _isSrUser;
    public static bool isSrUser
    {
        get
        {
            // A stored 0 (key missing) leaves the cache at 0, so PlayerPrefs is read again on each
            // access until a value is saved.
            if (_isSrUser == 0)
            {
                _isSrUser = PlayerPrefs.GetInt("sr_isSrUser", 0);
            }
            return _isSrUser == 1;
        }
    }
    static ScientificRevenue srInstance;
    private static bool IsInited = false;

    public static string srVersion => CommonConfig.SRVersion;

    /// <summary>
    /// Saves the flag, and once Init has run it leaves the cached value alone, so a change made
    /// after start-up only applies from the next launch.
    /// </summary>
    public static void SetIfSrUser(bool _srUser)
    {
        if (!IsInited)
        {
            _isSrUser = _srUser ? 1 : -1;
        }
        var old = PlayerPrefs.GetInt("sr_isSrUser", 0);
        // Writes and tracks only on an actual change; setting the same value twice sends one
        // event.
        if (old != (_srUser ? 1 : -1))
        {
            PlayerPrefs.SetInt("sr_isSrUser", _srUser ? 1 : -1);
            var state = _srUser.ToString();
            if (old != 0)
            {
                // Records the transition when an earlier value existed, e.g. a stored -1 followed
                // by SetIfSrUser(true) sends "False_True", while a first-ever true sends just
                // "True".
                state = !_srUser + "_" + state;
            }
            Tracker.Instance.Track("srChange", state,srVersion);
        }
    }

    /// <summary>
    /// Runs once per process; later calls return even if the session did not start because the
    /// player is not a member.
    /// </summary>
    public static void Init()
    {
        if (IsInited)
        {
            return;
        }
        IsInited = true;
        startScientificRevenueSession();
    }

    /// <summary>
    /// Cached ad list; AdListener replaces its contents in place, so a list returned earlier sees
    /// later updates.
    /// </summary>
    static List<PaymentWallAd> _paymentWallAdList = new List<PaymentWallAd>();
    /// <summary>
    /// Gets the advertising list.
    /// </summary>
    public static List<PaymentWallAd> GetPaymentWallAdList()
    {
        // With no session an empty list is returned, and it is a fresh list rather than the cache.
        if (srInstance == null)
        {
            return new List<PaymentWallAd>();
        }
        // A non-empty cache wins, so the SDK is only queried while the cache is empty.
        if (_paymentWallAdList.Count > 0)
        {
            return _paymentWallAdList;
        }
        Hashtable ads = srInstance.getCurrentAds();
        // A null ad table leaves the cache empty, so the next call queries the SDK again.
        if (ads == null)
        {
            return new List<PaymentWallAd>();
        }

        foreach (DictionaryEntry ad in ads)
        {
            PaymentWallAd pwAd = (PaymentWallAd)ad.Value;
            _paymentWallAdList.Add(pwAd);
        }
        return _paymentWallAdList;
    }

    /// <summary>
    /// Starts the Scientific Revenue session.
    /// </summary>
    public static void startScientificRevenueSession()
    {
        // Returning here keeps a second start from registering the event handlers twice.
        if (srInstance != null)
        {
            return;
        }
        // Non-members never get a session, which turns every other static method in this class
        // into a no-op.
        if (!isSrUser)
        {
            return;
        }
        // get an instance of the Scientific Revenue service
        srInstance = ScientificRevenue.Instance;


        // USE YOUR NAME-HASHING FOR USER-ID
        string uid = QuasaNor.Md5Sum(GameManager.Instance.User.devId);

        // START THE SESSION
        string lang = GetSrLangCode(LangConfig.Current.CurLangCode);

        UserModel user = GameManager.Instance.User;
        // True once the first level is passed (CurrMaxLevel 1 or more).
        bool tutorialCompleted = user.CurrMaxLevel >= 1;
        // Converts the purchase total with a divide by 100, e.g. 1999 becomes 19.99.
        float cash = user.GetPurchaseRMCount(0, int.MaxValue) / 100f;

        // The user id goes to both sessionOptions and startSession, so both see the same hashed
        // id.
        string sessionOptions = srInstance.sessionOptions(tutorialCompleted, lang, false, cash, false, uid);
        srInstance.startSession(uid, sessionOptions);
        SendKVPMsg(KV_GAMEVERSION, srVersion);

        // The event handlers below are instance methods, so a component on the SDK object serves
        // as their target; reusing an existing one avoids duplicates.
        ScientificRevenueManager tmp = srInstance.gameObject.GetComponent<ScientificRevenueManager>();
        if (tmp == null)
        {
            tmp = srInstance.gameObject.AddComponent<ScientificRevenueManager>();
        }
        srInstance.setDebugMode(false);




        // Runs after startSession because SendKVPMsg and the notify calls need srInstance set.
        InitDate();


        EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, tmp.RefreshFriendViewAfterFriendsChanged);
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, tmp.HandleTaskFinished);
        ModelBinder.BindProp(ModelPropKey.FacebookLoginLogout.ToString(), tmp.OnFacebookLoginLogoutChanged);
        // Ad updates arrive through AdListener, which refreshes the cached payment-wall list.
        srInstance.setAdListener(AdListener);
    }

    /// <summary>
    /// Stops the scientific revenue session.
    /// </summary>
    public static void stopScientificRevenueSession()
    {
        // Clearing srInstance at the end makes all wrappers no-ops again and lets
        // startScientificRevenueSession run anew.
        if (srInstance == null)
        {
            return;
        }
        srInstance.removePaymentWallAdListener(AdListener);
        srInstance.stopSession();
        srInstance = null;
    }

    #region AD Key

    /// <summary>
    /// Ad keys passed to GetSolts and GetPayMentList; the same strings key the table in
    /// ScientificRevenueServerData.
    /// </summary>
    public const string DEFAULT_ADKEY = "Coins";
    public const string NEWNEIGHBOR_ADKEY = "NewNeighborDeal";
    public const string PROMO_ADKEY = "DailyPromo";

    #endregion
    #region kvp字典
    /// <summary> 状态参数 </summary>
    public const string TAG_FACEBOOK = "FB_ENABLED";
    public const string TAG_PURCHASELASTINTERVAL = "PurchaseLastInterval";

    /// <summary>
    /// Keys sent through SendKVPMsg; each value is turned into a string before sending.
    /// </summary>
    public const string KV_TASKCOMPLETEDCOUNT = "TasksCompleted";
    public const string KV_GAMEVERSION = "GameVersion";
    public const string KV_FRIENDCOUNT = "FriendCount";
    public const string KV_VISITCOUNT = "MansionsVisited";
    public const string KV_Level = "Level";
    public const string KV_DAILYBOUNS = "DailyChest";
    public const string KV_ADVIEWS = "Ad_Views";
    #endregion

    #region consume and income track

    /// <summary>
    /// Reference codes for NotifyBalance, NotifyIncrease and NotifyReduce that name which wallet
    /// currency changed.
    /// </summary>
    public const string referenceCodeCoins = "Coins";
    public const string referenceCodeEnergy = "Energys";
    public const string referenceCodeStar = "Stars";
    #endregion

    /// <summary>
    /// 购买支付接口
    /// </summary>
    /// <param name="adkey">Ad key.</param>
    /// <param name="sku">Sku.</param>
    public static void makeAPurchase(string adkey, string sku)
    {
        if (srInstance == null)
        {
            return;
        }
        // A null ad key is sent as an empty string, while a null sku skips the notification
        // entirely.
        if (adkey == null)
        {
            adkey = string.Empty;
        }
        if (sku != null)
        {
            srInstance.notifyPurchaseStart(adkey, sku);
        }
    }

    /// <summary>
    /// 接受支付成功
    /// </summary>
    public static void receivePurchaseSuccess(string sku)
    {
        if (srInstance == null)
        {
            return;
        }
        string data = "Data";
        string signature = "Signature";
        // Only the sku varies per call; currency, amount and the data and signature strings are
        // fixed here.
        srInstance.notifyPurchaseSuccess(sku, "USD", 0, data, signature);
    }
    /// <summary>
    /// 接受支付失败
    /// </summary>
    public static void receivePurchaseAbort(string sku)
    {
        if (srInstance == null)
        {
            return;
        }
        srInstance.notifyPurchaseAbort(sku);
    }



    /// <summary>
    /// 发送KVP字典消息
    /// </summary>
    /// <param name="KVP_K">KVP_K.</param>
    /// <param name="KVP_V">KVP_V.</param>
    public static void SendKVPMsg(string KVP_K, object KVP_V)
    {
        if (srInstance == null)
        {
            return;
        }
        // KVP_V must not be null, because ToString is called on it.
        srInstance.sendKVPMessage(KVP_K, KVP_V.ToString());
    }

    /// <summary>
    /// Pushes a full snapshot of counters, the login tag and wallet balances, so the SDK state
    /// matches the user when the session starts.
    /// </summary>
    public static void InitDate()
    {
        if (srInstance == null)
        {
            return;
        }
        UserModel user = GameManager.Instance.User;
        if (user == null)
        {
            return ;
        }
        SendKVPMsg(KV_FRIENDCOUNT, user.GetFriendCount());
        var tasks = user.GetTasks(TaskStatus.Finish);
        SendKVPMsg(KV_TASKCOMPLETEDCOUNT, tasks.Count);
        SendKVPMsg(KV_VISITCOUNT, user.visitOtherCount);
        SendKVPMsg(KV_Level, user.CurrMaxLevel);
        // Sends the day index minus one, e.g. a dayIndexInCycle of 3 sends 2.
        SendKVPMsg(KV_DAILYBOUNS, user.dailybonus.dayIndexInCycle - 1);
        SendKVPMsg(KV_ADVIEWS, user.Ad_viewCount);
        // Sets or clears the tag on each call, so the tag follows the current login state.
        if (FacebookHelper.Instance.IsLoggedIn)
        {
            AddUserTag(TAG_FACEBOOK);
        }
        else
        {
            RemoveUserTag(TAG_FACEBOOK);
        }
        NotifyBalance(referenceCodeCoins, user.Cash);
        NotifyBalance(referenceCodeEnergy, user.EnergyStatus.Energy);
        NotifyBalance(referenceCodeStar, user.StarInfo.Star);
        // Both loops stop before their end member, so PropsType.Count and
        // StartPropType.notForSell are never reported; the enum order decides what is included.
        for (PropsType i = PropsType.Spoon; i < PropsType.Count; i++)
        {
            NotifyBalance(UserModel.GetSystemId(SysteItemType.Prop, i), user.GetProp(i, true));
        }
        for (StartPropType i = StartPropType.Stripe; i < StartPropType.notForSell; i++)
        {
            NotifyBalance(UserModel.GetSystemId(SysteItemType.StartProp, i), user.GetStartProp(i, true));
        }
    }

    private static void NotifyBalance(string referenceCode, int num)
    {
        if (srInstance == null)
        {
            return;
        }
        srInstance.notifyBalance(referenceCode, num);
    }

    public static void NotifyIncrease(string referenceCode, int num, TrackGotSource source)
    {
        if (srInstance == null)
        {
            return;
        }
        // IAP gains are not reported as balance increases here.
        if (source == TrackGotSource.IAP)
        {
            return;
        }
        // LevelReward maps to its own reason; every other source reports DEFAULT.
        ScientificRevenueWallet.WalletIncreaseReason walletIncreaseReason = ScientificRevenueWallet.WalletIncreaseReason.DEFAULT;
        switch (source)
        {
            case TrackGotSource.IAP:
                walletIncreaseReason = ScientificRevenueWallet.WalletIncreaseReason.IAP;
                break;
            case TrackGotSource.LevelReward:
                walletIncreaseReason = ScientificRevenueWallet.WalletIncreaseReason.LevelReward;
                break;
        }
        srInstance.notifyBalanceIncrease(referenceCode, num, walletIncreaseReason);
    }

    public static void NotifyReduce(string referenceCode, int num, TrackGotSource source)
    {
        if (srInstance == null)
        {
            return;
        }
        // The switch is empty, so every source reports PropBuy, and the source's name is passed as
        // the context string.
        ScientificRevenueWallet.WalletDecreaseReason walletDecreaseReason = ScientificRevenueWallet.WalletDecreaseReason.PropBuy;
        switch (source)
        {
        }

        srInstance.notifyBalanceDecrease(referenceCode, num, walletDecreaseReason, source.ToString());
    }

    public static void NotifyReduce(string referenceCode, int num, UseCashSourceType source)
    {
        if (srInstance == null)
        {
            return;
        }
        // No case changes the reason, so every cash source reports PropBuy; only the context
        // string, the enum name, tells them apart.
        ScientificRevenueWallet.WalletDecreaseReason walletDecreaseReason = ScientificRevenueWallet.WalletDecreaseReason.PropBuy;
        switch (source)
        {
            case UseCashSourceType.Cheat:
                break;
            case UseCashSourceType.PropBuy:
                break;
            case UseCashSourceType.EnergyBuy:
                break;
            case UseCashSourceType.AddFiveMoves:
                break;
            case UseCashSourceType.BuildingSpeedUp:
                break;
            case UseCashSourceType.ChangeSkin:
                break;
            case UseCashSourceType.BuyStar:
                break;
            case UseCashSourceType.Dailybonus:
                break;
        }

        srInstance.notifyBalanceDecrease(referenceCode, num, walletDecreaseReason, source.ToString());
    }

    public static void NotifyPaymentWallViewed( string adKey,string context)
    {
        if (srInstance == null)
        {
            return;
        }
        srInstance.notifyPaymentWallViewed(adKey, context);
    }
    public static void NotifyPaymentWallClosed()
    {
        if (srInstance == null)
        {
            return;
        }
        srInstance.notifyPaymentWallClosed();
    }
    /// <summary>
    /// 添加用户到Market Insights的标签
    /// </summary>
    /// <param name="tag">Tag.</param>
    public static void AddUserTag(string tag)
    {
        if (srInstance == null)
        {
            return;
        }
        srInstance.UserProfile.addUserTag(tag);
    }
    /// <summary>
    /// 从Market Insights的标签中移除用户
    /// </summary>
    public static void RemoveUserTag(string tag)
    {
        if (srInstance == null)
        {
            return;
        }
        srInstance.UserProfile.removeUserTag(tag);
    }

    /// <summary>
    /// Called by the SDK with the current ads; it rebuilds the cached list only when every checked
    /// slot passes IsValidSlot, and otherwise keeps the old list.
    /// </summary>
    public static void AdListener(Hashtable ads)
    {
        if (srInstance == null)
        {
            return;
        }
        List<PaymentWallAd> tmpPaymentWallAdList = new List<PaymentWallAd>();

        bool isVaildSolt = true;
        string log = "AdListener():";
        // ads must be non-null; the loop has no null check.
        foreach (DictionaryEntry ad in ads)
        {
            PaymentWallAd tmpPwAd = (PaymentWallAd)ad.Value;
            string advert = "\n\tID : " + tmpPwAd.packageId + "\n\tKey : " + tmpPwAd.key +
                            "\n\tKind: " + tmpPwAd.kind + "\n\tHeading: " + tmpPwAd.heading +
                            "\n\tShTitle: " + tmpPwAd.shortTitle + "\n\tLTitle: " + tmpPwAd.longTitle +
                            "\n\tCrncyTitle: " + tmpPwAd.currencyTitle + "\n\tCall: " + tmpPwAd.callToAction +
                            "\n\tExtra: " + tmpPwAd.extra + "\n\tUrgency: " + tmpPwAd.urgency;

            log += advert;
            // GetSolts looks the key up in the cached list, not in the incoming ads, so slots are
            // found only for keys that are already cached, or that getCurrentAds returns while the
            // cache is empty.
            PaymentWallSlot[] tmpSlots = GetSolts(tmpPwAd.key);
            // After the first invalid slot, the remaining ads are added without any checks.
            if (isVaildSolt)
            {
                for (int i = 0; i < tmpSlots.Length; i++)
                {
                    SRIAP iap = SrDataConfig.Instance.GetIap(tmpSlots[i].sku);

                    if (iap == null)
                    {
                        // A sku with no local IAP config is tracked as an error, but it does not
                        // reject the update.
                        Tracker.Instance.Track("srError", "OutOfIapRange", tmpSlots[i].sku, "null",srVersion);
                    }
                    if (!IsValidSlot(tmpSlots[i]))
                    {
                        isVaildSolt = false;
                    }
                }
            }
            tmpPaymentWallAdList.Add(tmpPwAd);
        }
        if (isVaildSolt)
        {
            // The cache is refilled in place instead of being swapped, so references returned by
            // GetPaymentWallAdList stay current.
            _paymentWallAdList.Clear();
            for (int i = 0; i < tmpPaymentWallAdList.Count; i++)
            {
                _paymentWallAdList.Add(tmpPaymentWallAdList[i]);
            }
        }
    }
    /// <summary>
    /// Gets the slots.
    /// </summary>
    /// <returns>The slots.</returns>
    /// <param name="AdKey">Ad key.</param>
    public static PaymentWallSlot[] GetSolts(string adKey)
    {

        if (srInstance == null)
        {
            return new PaymentWallSlot[0];
        }
        List<PaymentWallAd> pwAds = GetPaymentWallAdList();
        foreach (PaymentWallAd tmpPwAd in pwAds)
        {
            if (tmpPwAd.key == adKey)
            {
                PaymentWallSlot[] slots = srInstance.getPaymentWallSlots(adKey);
                for (int j = 0; j < slots.Length; j++)
                {
                }

                return slots;
            }

        }

        return new PaymentWallSlot[0];
    }
    public static bool IsValidSlot(PaymentWallSlot slot)
    {
        return true;
    }

    /// <summary>
    /// Returns null for a sku with no local IAP config; otherwise it copies the slot data onto that
    /// config item before wrapping it.
    /// </summary>
    static DiamondPayItem GetPayMent(PaymentWallSlot paymentSlot, string adKey)
    {
        SRIAP item = SrDataConfig.Instance.GetIap(paymentSlot.sku);

        if (item == null)
        {
            return null;
        }
        item.SetSrData(paymentSlot);
        return new DiamondPayItem(adKey, item);
    }

    /// <summary>
    /// Public entry point that looks up the slots for the key and turns them into payable items.
    /// </summary>
    public static List<DiamondPayItem> GetPayMentList(string adKey)
    {
        var paymentSlots = GetSolts(adKey);
        string log = $"GetPayMentList(\"{adKey}\")";

        for (int i = 0; i < paymentSlots.Length; i++)
        {
            var slot = paymentSlots[i];
            log += "\n\tsku:" + slot.sku;
        }
        return GetPayMentList(paymentSlots, adKey);
    }
    /// <summary>
    /// Gets the pay ment list.
    /// </summary>
    /// <returns>The pay ment list.</returns>
    /// <param name="paymentSlots">Payment slots.</param>
    private static List<DiamondPayItem> GetPayMentList(PaymentWallSlot[] paymentSlots, string adKey)
    {
        var tmp = new List<DiamondPayItem>();
        for (int i = 0; i < paymentSlots.Length; i++)
        {
            var paymentWall   = GetPayMent(paymentSlots[i], adKey);
         
            if (paymentWall != null)
            {
                tmp.Add(paymentWall);
            }
        }
        // Sorts ascending by order, e.g. items with order 3, 1, 2 come out as 1, 2, 3.
        tmp.Sort((x, y) =>
        {
            if (x.order < y.order)
            {
                return -1;
            }
            return 1;
        });
        return tmp;
    }

    /// <summary>
    /// 好友数量发生变化后把消息同步给sr
    /// </summary>
    /// <param name="user">User.</param>
    private void RefreshFriendViewAfterFriendsChanged(UserModel user)
    {
        // Friend-list events fire for any UserModel, and only the current user's count is sent.
        if (user.CurrUser)
        {
            SendKVPMsg(KV_FRIENDCOUNT, user.GetFriendCount());
        }
    }
    /// <summary>
    /// 处理任务完成情况
    /// </summary>
    private void HandleTaskFinished(string taskid)
    {
        UserModel user = GameManager.Instance.User;
        if (user != null)
        {
            var tasks = user.GetTasks(TaskStatus.Finish);
            SendKVPMsg(KV_TASKCOMPLETEDCOUNT, tasks.Count);
        }
    }
    void OnFacebookLoginLogoutChanged(object IsLoggedIn)
    {
        // The bound value must be a bool; any other type makes the cast throw.
        if ((bool)IsLoggedIn)
        {
            ScientificRevenueManager.AddUserTag(ScientificRevenueManager.TAG_FACEBOOK);
        }
        else
        {
            ScientificRevenueManager.RemoveUserTag(ScientificRevenueManager.TAG_FACEBOOK);
        }
    }

    /// <summary>
    /// Debug command that reads only the first character, case-insensitively (e.g. "yes" acts as
    /// 'Y'). It writes cheat_sr_isSrUser, a separate key from the sr_isSrUser key that isSrUser
    /// reads, and then quits the game.
    /// </summary>
    public static void CheatIsSrUser(string args)
    {
        if (string.IsNullOrEmpty(args))
        {
            AlertInfo info = new AlertInfo();
            info.content = "\n<size=70>Please Input Parameter</size>:\n" +
                           "<color=#05701C>Y</color> : is sr user        \t\n" +
                           "<color=#05701C>N</color> : not sr user       \t\n" +
                           "<color=#05701C>A</color> : automatic judgment";

            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }
        args = args.ToUpper();
        // Any other first letter shows the same usage alert as empty input.
        if (args[0] != 'N' && args[0] != 'Y' && args[0] != 'A')
        {
            AlertInfo info = new AlertInfo();
            info.content = "\n<size=70>Please Input Parameter</size>:\n" +
                           "<color=#05701C>Y</color> : is sr user        \t\n" +
                           "<color=#05701C>N</color> : not sr user       \t\n" +
                           "<color=#05701C>A</color> : automatic judgment";

            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
            return;
        }
        string msg = string.Empty;
        switch (args[0])
        {
            case 'N':
                {
                    PlayerPrefs.SetInt("cheat_sr_isSrUser", 0);
                    msg = "you are <color=#ff601C>NOT</color> sr user now \n game will reboot";
                    break;
                }
            case 'Y':
                {
                    PlayerPrefs.SetInt("cheat_sr_isSrUser", 1);
                    msg = "you are sr user now \n game will reboot";
                    break;
                }
            case 'A':
                {
                    // 'A' deletes the key instead of storing a value.
                    PlayerPrefs.DeleteKey("cheat_sr_isSrUser");
                    msg = "you are clear cheat now \n game will reboot";
                    break;
                }
        }
        GameManager.Instance.QuitGameWithAlert(PopupPanelType.Default, msg);
    }

    /// <summary>
    /// Maps the game's two-letter language code to a region code; unknown codes, including null,
    /// fall back to en-US, and "zh" maps to zh-TW.
    /// </summary>
    public static string GetSrLangCode(string gameLangCode)
    {
        var code = "en-US";
        switch (gameLangCode)
        {
            case "en":
                code = "en-US";
                break;
            case "fr":
                code = "fr-FR";
                break;
            case "es":
                code = "es-ES";
                break;
            case "ja":
                code = "ja-JP";
                break;
            case "ko":
                code = "ko-KR";
                break;
            case "pt":
                code = "pt-BR";
                break;
            case "ru":
                code = "ru-RU";
                break;
            case "de":
                code = "de-DE";
                break;
            case "it":
                code = "it-IT";
                break;
            case "zh":
                code = "zh-TW";
                break;
            default:
                code = "en-US";
                break;
        }
        return code;
    }

    /// <summary>
    /// Calls are removed at compile time unless MT_DEBUG_LOG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("MT_DEBUG_LOG")]
    public static void Log(string srLog)
    {
        var index = srLog.IndexOf("\n", System.StringComparison.Ordinal);
        if (index == -1)
        {
            srLog = string.Format("[SR]: <color=#603424>{0}</color>", srLog);
        }
        else
        {
            // Only the first line gets the color, e.g. "A\nB" becomes "[SR]:
            // <color=#603424>A</color>\nB".
            srLog = "[SR]: <color=#603424>" + srLog.Insert(index, "</color>");
        }
    }
}
