/*
 * Holds a promotion's persisted per-user state: open and pre-open flags, open, refresh and
 * auto-show times, remaining times, the closed flag and the set of purchased IAP keys.
 * SerializeToJson and DeserializeFromJson map these to fixed JSON keys, storing the purchased keys
 * as one comma-joined string. Reset returns everything to its zero state, and subclasses may
 * extend these virtual methods and must supply GetMainKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuabeRex;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// 本地用户信息基类
/// 用于记录活动的信息(开始时间，礼包购买情况等)
/// </summary>
public abstract class PromotionLocalUserModelBase : IPromotionUserModel
{
    #region UserModel

    private long _lastAutoShowMainUITime;
    
    private long _promotionOpenTime;

    private bool _isPromotionOpened;

    private bool _isPromotionPreopened;

    private long _lastRefreshTime;

    private double _preopenTimeLeft;

    private double _timeLeft;

    private bool _isClosed;

    /// <summary>
    /// A set, so each key is stored once; PurchasedIAPKeys returns this same instance, so callers
    /// can change it.
    /// </summary>
    private HashSet<string> _purchasedIAPKeys = new HashSet<string>();

    protected PromotionLocalUserModelBase()
    {

    }

    public long LastAutoShowMainUITime
    {
        get
        {
            return _lastAutoShowMainUITime;
        }
        set
        {
            _lastAutoShowMainUITime = value;
        }
    }

    public bool IsPromotionPreopened
    {
        get { return _isPromotionPreopened; }
        set { _isPromotionPreopened = value; }
    }

    public bool IsPromotionOpened
    {
        get { return _isPromotionOpened; }
        set { _isPromotionOpened = value; }
    }

    public long PromotionOpenTime
    {
        get { return _promotionOpenTime; }
        set { _promotionOpenTime = value; }
    }

    public long LastRefreshTime
    {
        get { return _lastRefreshTime; }
        set { _lastRefreshTime = value; }
    }

    public double TimeLeft
    {
        get { return _timeLeft; }
        set { _timeLeft = value; }
    }

    public double PreopenTimeLeft
    {
        get { return _preopenTimeLeft;}
        set { _preopenTimeLeft = value; }
    }

    public bool IsClosed
    {
        get { return _isClosed; }
        set { _isClosed = value; }
    }

    public HashSet<string> PurchasedIAPKeys
    {
        get { return _purchasedIAPKeys; }
    }

    public void OnPurchasedGift(string giftIapKey)
    {
        // A repeated key only logs a warning and leaves the set unchanged.
        if (!_purchasedIAPKeys.Contains(giftIapKey))
        {
            _purchasedIAPKeys.Add(giftIapKey);
        }
        else
        {
            MTDebug.LogWarning("[UserModel] Gift can only purchase once! GiftID : " + giftIapKey);
        }
    }

    public virtual void SetCompleted()
    {
        // Completion sets closed and clears opened together.
        IsClosed = true;
        IsPromotionOpened = false;
    }

    /// <summary>
    /// Stores times as numbers and flags as booleans under fixed keys that DeserializeFromJson
    /// reads back one for one.
    /// </summary>
    public virtual MTJSONObject SerializeToJson(bool clear = false)
    {
        var data = MTJSONObject.CreateDict();

        // With clear set, an empty dictionary is returned.
        if (!clear)
        {
            data.Add("promotionOpenTime", PromotionOpenTime);
            data.Add("lastAutoShowMainUITime", LastAutoShowMainUITime);
            data.Add("isPromotionOpened", IsPromotionOpened);
            data.Add("isPromotionPreopened", IsPromotionPreopened);
            data.Add("preopenTimeLeft",PreopenTimeLeft);
            data.Add("timeLeft", TimeLeft);
            data.Add("lastRefreshTime", LastRefreshTime);
            data.Add("isClosed", IsClosed);

            // The key is left out when the set is empty; the reader treats a missing key as no
            // purchases.
            if (PurchasedIAPKeys.Count > 0)
            {
                data.Add("purchasedIAPKeys", string.Join(",", PurchasedIAPKeys.ToArray()));
            }
        }

        return data;
    }

    public virtual void DeserializeFromJson(MTJSONObject data)
    {
        if (data != null)
        {
            PromotionOpenTime = data.GetLong("promotionOpenTime");
            LastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime");
            IsPromotionOpened = data.GetBool("isPromotionOpened");
            IsPromotionPreopened = data.GetBool("isPromotionPreopened");
            PreopenTimeLeft = data.GetDouble("preopenTimeLeft");
            TimeLeft = data.GetDouble("timeLeft");
            LastRefreshTime = data.GetLong("lastRefreshTime");
            IsClosed = data.GetBool("isClosed");

            // Split on commas with empty pieces dropped, e.g. "a,,b" gives two keys; they are
            // added to the existing set without clearing it first.
            var purchasedIAPKeys = data.GetString("purchasedIAPKeys", string.Empty);
            if(!string.IsNullOrEmpty(purchasedIAPKeys))
            {
                var keys = purchasedIAPKeys.Split(new[]{","}, StringSplitOptions.RemoveEmptyEntries);
                for(int i = 0; i < keys.Length; i++)
                {
                    PurchasedIAPKeys.Add(keys[i]);
                }
            }
        }
        else
        {
            // Null data resets to defaults instead of leaving earlier values in place.
            Reset();
        }
    }

    /// <summary>
    /// Restores every field to 0, false or empty, the same values a fresh instance holds.
    /// </summary>
    public virtual void Reset()
    {
        LastAutoShowMainUITime = 0;
        IsPromotionOpened = false;
        IsPromotionPreopened = false;
        PromotionOpenTime = 0;
        LastRefreshTime = 0;
        PreopenTimeLeft = 0;
        TimeLeft = 0;
        IsClosed = false;
        PurchasedIAPKeys.Clear();
    }
    #endregion

    public abstract string GetMainKey();
}
