using QuabeRex.Utils;

/// <summary>
/// One tier of a wishing tree table: the taps (visits) it runs to, the tree skin it shows and the
/// taps a ribbon takes. WishingTreeConfig.Init works out minTaps and the ribbon range from the
/// tiers before it.
/// </summary>
public class WishingTreeConfigItem
{
    public int maxTaps;
    public int treeVersion;
    public int tapsPerRibbon;
    public int minTaps;
    public int realRibbonCountMin;
    public int realRibbonCountMax;

    public WishingTreeConfigItem(MTJSONObject json)
    {
        maxTaps = json.GetInt(KeyWishingTreeConfEnum.MaxTaps.ToString(), 0);
        treeVersion = json.GetInt(KeyWishingTreeConfEnum.TreeVersion.ToString(), 0);
        tapsPerRibbon = json.GetInt(KeyWishingTreeConfEnum.TapsPerRibbon.ToString(), 1);
    }
}
