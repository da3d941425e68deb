/*
 * Adds promotion state to the activity user model: the last main UI auto-show time, opened and
 * preopened flags, and the set of purchased IAP keys. It also wraps the base time and closed
 * fields. The extra fields are written to JSON only while the promotion is not both closed and
 * close-cutscene-triggered. They are read back with defaults and cleared by Reset.
 */
using QuabeRex.Utils;
using System.Collections.Generic;

public abstract class PromotionActivityUserModelBase : ActivityUserModel, IPromotionUserModel
{
    private long _lastAutoShowMainUITime;
    private bool _isPromotionOpened;
    private bool _isPromotionPreopened;
    /// <summary>
    /// Holds each key once and is saved as one comma-joined string.
    /// </summary>
    private HashSet<string> _purchasedIAPKeys = new HashSet<string>();

    protected PromotionActivityUserModelBase() { }

    public long LastAutoShowMainUITime
    {
        get { return _lastAutoShowMainUITime; }
        set { _lastAutoShowMainUITime = value;  }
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

    public long LastRefreshTime
    {
        get { return lastRefreshTime; }
        set { lastRefreshTime = value; }
    }

    public double PreopenTimeLeft
    {
        get { return preStartTimeLeft; }
        set { preStartTimeLeft = value; }
    }

    public double TimeLeft
    {
        get { return timeLeft; }
        set { timeLeft = value; }
    }

    public bool IsClosed
    {
        get { return isClosed; }
        set { isClosed = value; }
    }

    public HashSet<string> PurchasedIAPKeys
    {
        get { return _purchasedIAPKeys; }
    }

    public virtual string GetMainKey()
    {
        return string.Empty;
    }

    public virtual void SetCompleted()
    {
        isCompleted = true;
        IsPromotionOpened = false;
        IsPromotionPreopened = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // A closed promotion whose close cutscene was triggered asks the base to serialize as
        // cleared, and the extra fields below are skipped as well.
        var jsonData = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            jsonData.Add("lastAutoShowMainUITime", LastAutoShowMainUITime);
            jsonData.Add("isPromotionOpened", IsPromotionOpened);
            jsonData.Add("isPromotionPreopened", IsPromotionPreopened);

            // An empty set writes no key, and loading then defaults to an empty string and adds
            // nothing; two keys save as one comma-separated string.
            if (PurchasedIAPKeys.Count > 0)
            {
                jsonData.Add("purchasedIAPKeys", string.Join(",", System.Linq.Enumerable.ToArray(PurchasedIAPKeys)));
            }
        }        

        return jsonData;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            LastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0);
            IsPromotionOpened = data.GetBool("isPromotionOpened", false);
            IsPromotionPreopened = data.GetBool("isPromotionPreopened", false);

            var purchasedIAPKeys = data.GetString("purchasedIAPKeys", string.Empty);
            if (!string.IsNullOrEmpty(purchasedIAPKeys))
            {
                // Empty entries are dropped, so a stray comma adds no empty key; keys are added to
                // the existing set without clearing it first.
                var iapSplit = purchasedIAPKeys.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < iapSplit.Length; i++)
                {
                    PurchasedIAPKeys.Add(iapSplit[i]);
                }
            }
        }
        else
        {
            // Null data falls back to Reset defaults.
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        LastAutoShowMainUITime = 0;
        IsPromotionOpened = false;
        IsPromotionPreopened = false;
        PurchasedIAPKeys.Clear();
    }

    public void OnPurchasedGift(string giftIapKey)
    {
        // Adding a key that is already present leaves the set unchanged.
        if(!PurchasedIAPKeys.Contains(giftIapKey))
            PurchasedIAPKeys.Add(giftIapKey);
    }
}
