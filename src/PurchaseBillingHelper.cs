using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Checks store receipts with the billing server (baseUrl) and keeps the purchase results until
/// the game has handled them. The server answers a check with {"code": N}; code 0 is a valid
/// purchase. A check that gets no answer (network error) stores no result.
/// </summary>
public class PurchaseBillingHelper : MonoBehaviour
{
    public string appId;
    public string signKey;
    public string baseUrl;

    private static PurchaseBillingHelper _instance;
    private readonly List<PurchaseResult> _results = new List<PurchaseResult>();

    public static PurchaseBillingHelper Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public PurchaseBillingItem CreatePurchaseBillingItem(string key, Dictionary<string, string> extra)
    {
        if (string.IsNullOrEmpty(key) || extra == null)
        {
            return null;
        }
        PurchaseBillingItem item = new PurchaseBillingItem(key, extra);
        EventManager.ExecuteEvent<PurchaseBillingItem>(SolreTraBillingHelper.PurchaseBillingItem_AddEvent, item);
        return item;
    }

    /// <summary>Sends the receipt to the billing server; its answer is stored as a PurchaseResult.</summary>
    public void Check(PurchaseBillingItem item)
    {
        StartCoroutine(CheckRoutine(item));
    }

    private IEnumerator CheckRoutine(PurchaseBillingItem item)
    {
        EventManager.ExecuteEvent<PurchaseBillingItem>(SolreTraBillingHelper.PurchaseBillingItem_CheckStartEvent, item);
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        form.AddField("iapKey", item.iapKey);
        foreach (KeyValuePair<string, string> kv in item.extra)
        {
            form.AddField(kv.Key, kv.Value ?? string.Empty);
        }
        form.AddField("sign", QuasaNor.Md5Sum(appId + item.iapKey + signKey));
        WWW www = new WWW(baseUrl + "/check", form);
        yield return www;
        int code = -1;
        if (string.IsNullOrEmpty(www.error))
        {
            MTJSONObject answer = MTJSON.Deserialize(www.text, true);
            if (answer != null)
            {
                code = answer.GetInt("code", -1);
            }
        }
        www.Dispose();
        EventManager.ExecuteEvent<PurchaseBillingItem, int>(SolreTraBillingHelper.PurchaseBillingItem_CheckEndEvent, item, code);
        if (code >= 0)
        {
            AddKey(new PurchaseResult(item.iapKey, code));
        }
    }

    /// <summary>Stores a purchase result and tells the game of it.</summary>
    public void AddKey(PurchaseResult result)
    {
        _results.Add(result);
        EventManager.ExecuteEvent<PurchaseResult>(SolreTraBillingHelper.PurchaseResultEvent, result);
    }

    /// <summary>The oldest stored result; remove takes it out of the store.</summary>
    public PurchaseResult GetFristPurchaseResult(bool remove)
    {
        return TakeFirst(null, remove);
    }

    /// <summary>The oldest stored result of key; remove takes it out of the store.</summary>
    public PurchaseResult GetFristPurchaseResult(string key, bool remove)
    {
        return TakeFirst(key, remove);
    }

    private PurchaseResult TakeFirst(string key, bool remove)
    {
        for (int i = 0; i < _results.Count; i++)
        {
            PurchaseResult result = _results[i];
            if (key == null || result.iapKey == key)
            {
                if (remove)
                {
                    _results.RemoveAt(i);
                }
                return result;
            }
        }
        return null;
    }

    public void RemovePurchaseResult(PurchaseResult result)
    {
        _results.Remove(result);
    }
}
