using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The gifts of the map's star track, read from the table "GiftList" (columns as KeyGiftListEnum
/// names them: index, star, awards) when first asked: the gift of GiftIndex opens when that many
/// stars have been spent since the last one. Past the last gift the track keeps giving the last.
/// </summary>
public class GiftListConfig
{
    private const string CONFIG_NAME = "GiftList";

    private static GiftListConfig _instance;

    private readonly List<GiftListItem> _items = new List<GiftListItem>();

    private GiftListConfig()
    {
        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, false);
        if (rows == null)
        {
            return;
        }
        foreach (var pair in rows.dict)
        {
            MTJSONObject json = pair.Value;
            var item = new GiftListItem();
            item.index = json.GetInt(KeyGiftListEnum.index.ToString());
            item.star = json.GetInt(KeyGiftListEnum.star.ToString());
            MTJSONObject awards = json.Get(KeyGiftListEnum.awards.ToString());
            if (awards != null && awards.isList)
            {
                foreach (var award in awards.list)
                {
                    item.awardItems.Add(new SystemAwardItem(award));
                }
            }
            _items.Add(item);
        }
        _items.Sort((a, b) => a.index.CompareTo(b.index));
    }

    public static GiftListConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GiftListConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The gift of that place on the track: the one of the highest index not above it (the first
    /// gift before the table's first index, the last past its end); null with no gifts.
    /// </summary>
    public GiftListItem GetItem(int index)
    {
        GiftListItem result = _items.Count == 0 ? null : _items[0];
        foreach (var item in _items)
        {
            if (item.index <= index)
            {
                result = item;
            }
        }
        return result;
    }
}
