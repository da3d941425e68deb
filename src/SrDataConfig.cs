using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The extra store items table (SRIAP), read on first use: GetIap finds an item by its store ID (sku).
/// </summary>
public class SrDataConfig
{
    private static SrDataConfig _instance;

    private Dictionary<string, SRIAP> _iaps;

    public static SrDataConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SrDataConfig();
            }
            return _instance;
        }
    }

    public SRIAP GetIap(string sku)
    {
        if (_iaps == null)
        {
            Load();
        }
        SRIAP iap;
        return sku != null && _iaps.TryGetValue(sku, out iap) ? iap : null;
    }

    private void Load()
    {
        _iaps = new Dictionary<string, SRIAP>();
        MTJSONObject rows = ConfigTableUtil.ReadRows(SrDataConfigEnums.fileNames[0], false);
        if (rows == null)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows.dict)
        {
            SRIAP iap = new SRIAP();
            iap.SetIapData(row.Value);
            if (!string.IsNullOrEmpty(iap.iapID))
            {
                _iaps[iap.iapID] = iap;
            }
        }
    }
}
