using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The coin packs of the DiamondPay table; the gift offers among them (SaleType 1) come in grades
/// (the whole part of PriceLevel) and levels within a grade. Read on first use.
/// </summary>
public class DiamondPayConfig
{
    private readonly List<DiamondPayItem> _items = new List<DiamondPayItem>();
    private readonly List<DiamondPayItem> _giftItems = new List<DiamondPayItem>();

    public static DiamondPayConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new DiamondPayConfig();
                _current.Init();
            }
            return _current;
        }
    }

    private void Init()
    {
        _items.Clear();
        _giftItems.Clear();
        MTJSONObject table = ConfigTableUtil.ReadRows("DiamondPay", false);
        if (table == null)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in table.dict)
        {
            DiamondPayItem item = new DiamondPayItem(row.Value.dict);
            _items.Add(item);
            if (row.Value.GetInt("SaleType", 0) == 1)
            {
                _giftItems.Add(item);
            }
        }
    }

    public DiamondPayItem GetPayItem(string iapKey)
    {
        foreach (DiamondPayItem item in _items)
        {
            if (item.iapKey == iapKey)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// A gift offer of the grade: one of its levels at random, or its first level. A grade past
    /// the highest or below the lowest gives the nearest one; null when there are no gift offers.
    /// </summary>
    public DiamondPayItem GetPayGiftItemByGrace(int grade, bool randomLevel)
    {
        if (_giftItems.Count == 0)
        {
            return null;
        }
        int min = int.MaxValue;
        int max = int.MinValue;
        foreach (DiamondPayItem item in _giftItems)
        {
            min = System.Math.Min(min, item.Grade);
            max = System.Math.Max(max, item.Grade);
        }
        grade = System.Math.Max(min, System.Math.Min(max, grade));
        List<DiamondPayItem> levels = new List<DiamondPayItem>();
        foreach (DiamondPayItem item in _giftItems)
        {
            if (item.Grade == grade)
            {
                levels.Add(item);
            }
        }
        if (levels.Count == 0)
        {
            return null;
        }
        levels.Sort((a, b) => a.GradeLevel.CompareTo(b.GradeLevel));
        return randomLevel ? levels[UnityEngine.Random.Range(0, levels.Count)] : levels[0];
    }

    public DiamondPayItem GetPayGiftItemNextGrace(int grade, bool randomLevel)
    {
        return GetPayGiftItemByGrace(grade + 1, randomLevel);
    }

    public DiamondPayItem GetPayGiftItemPreviousGrace(int grade, bool randomLevel)
    {
        return GetPayGiftItemByGrace(grade - 1, randomLevel);
    }

    private static DiamondPayConfig _current = null;
}
