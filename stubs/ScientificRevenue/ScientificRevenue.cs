// Stands in for the Scientific Revenue plugin (dynamic pricing): the ScientificRevenue component that
// keeps the session, wallet and purchase notices it is given (Notices), and its payment-wall
// offers. No pricing server is reachable, so it has no offers: getCurrentAds is empty, no ad
// listener is ever called, and a wall has no slots.
using System.Collections;
using System.Collections.Generic;
using ScientificRevenuePlugin.ScientificRevenuePurchase;
using UnityEngine;

namespace ScientificRevenuePlugin.ScientificRevenuePurchase
{
    public class PaymentWallAd
    {
        public string key;
        public string packageId;
        public string kind;
        public string heading;
        public string shortTitle;
        public string longTitle;
        public string currencyTitle;
        public string callToAction;
        public string extra;
        public string urgency;
    }

    public class PaymentWallSlot
    {
        public string sku;
        public string originalPrice;
        public string badge;
    }
}

namespace ScientificRevenuePlugin
{
    public delegate void PaymentWallAdListener(Hashtable ads);

    public static class ScientificRevenueWallet
    {
        public enum WalletIncreaseReason
        {
            DEFAULT,
            IAP,
            LevelReward
        }

        public enum WalletDecreaseReason
        {
            DEFAULT,
            PropBuy
        }
    }

    public class UserProfile
    {
        internal readonly List<string> Tags = new List<string>();

        public void addUserTag(string tag)
        {
            if (!Tags.Contains(tag))
            {
                Tags.Add(tag);
            }
        }

        public void removeUserTag(string tag)
        {
            Tags.Remove(tag);
        }
    }

    public class ScientificRevenue : MonoBehaviour
    {
        static ScientificRevenue _instance;

        internal readonly List<string> Notices = new List<string>();
        internal string SessionUser;
        internal bool DebugMode;
        readonly List<PaymentWallAdListener> _listeners = new List<PaymentWallAdListener>();
        readonly UserProfile _userProfile = new UserProfile();

        public static ScientificRevenue Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("ScientificRevenue");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<ScientificRevenue>();
                }
                return _instance;
            }
        }

        public UserProfile UserProfile
        {
            get { return _userProfile; }
        }

        public string sessionOptions(bool tutorialCompleted, string language, bool isPayer, float totalSpend, bool isTestUser, string userId)
        {
            return MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "tutorialCompleted", tutorialCompleted },
                { "language", language },
                { "isPayer", isPayer },
                { "totalSpend", totalSpend },
                { "isTestUser", isTestUser },
                { "userId", userId }
            });
        }

        public void startSession(string userId, string options)
        {
            SessionUser = userId;
            Notices.Add("startSession " + userId + " " + options);
        }

        public void stopSession()
        {
            Notices.Add("stopSession " + SessionUser);
            SessionUser = null;
        }

        public void setDebugMode(bool debug)
        {
            DebugMode = debug;
        }

        public void setAdListener(PaymentWallAdListener listener)
        {
            _listeners.Add(listener);
        }

        public void removePaymentWallAdListener(PaymentWallAdListener listener)
        {
            _listeners.Remove(listener);
        }

        public Hashtable getCurrentAds()
        {
            return new Hashtable();
        }

        public PaymentWallSlot[] getPaymentWallSlots(string adKey)
        {
            return new PaymentWallSlot[0];
        }

        public void notifyPaymentWallViewed(string adKey, string context)
        {
            Notices.Add("paymentWallViewed " + adKey + " " + context);
        }

        public void notifyPaymentWallClosed()
        {
            Notices.Add("paymentWallClosed");
        }

        public void notifyPurchaseStart(string adKey, string sku)
        {
            Notices.Add("purchaseStart " + adKey + " " + sku);
        }

        public void notifyPurchaseSuccess(string sku, string currency, float price, string data, string signature)
        {
            Notices.Add("purchaseSuccess " + sku + " " + currency + " " + price);
        }

        public void notifyPurchaseAbort(string sku)
        {
            Notices.Add("purchaseAbort " + sku);
        }

        public void sendKVPMessage(string key, string value)
        {
            Notices.Add("kvp " + key + "=" + value);
        }

        public void notifyBalance(string referenceCode, int balance)
        {
            Notices.Add("balance " + referenceCode + " " + balance);
        }

        public void notifyBalanceIncrease(string referenceCode, int amount, ScientificRevenueWallet.WalletIncreaseReason reason)
        {
            Notices.Add("balanceIncrease " + referenceCode + " " + amount + " " + reason);
        }

        public void notifyBalanceDecrease(string referenceCode, int amount, ScientificRevenueWallet.WalletDecreaseReason reason, string context)
        {
            Notices.Add("balanceDecrease " + referenceCode + " " + amount + " " + reason + " " + context);
        }
    }
}
