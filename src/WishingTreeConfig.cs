/*
 * Loads wishing tree tiers from a game config file and derives, for each tier, the tap range and
 * the ribbon count range it covers. Init walks the rows in order and makes each tier's minTaps one
 * past the previous tier's maxTaps. Ribbons are numbered continuously within a tree version and
 * restart at 0 when the version changes. GetCurTreeConfigItem then finds the tier for a tap count.
 * ConfFileName is virtual, so a subclass can load a different file with the same logic.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class WishingTreeConfig
{

    /// <summary>
    /// Starts as an empty array rather than null and is replaced only when the config has rows.
    /// </summary>
    public WishingTreeConfigItem[] items = new WishingTreeConfigItem[0];

    public virtual string ConfFileName()
    {
        return WishingTreeEnums.fileNames[0];
    }

    public void Init() {
        Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(ConfFileName()).dict;
        if (dict != null) {
            Dictionary<string, MTJSONObject>.Enumerator enumrator = dict.GetEnumerator();
            enumrator.MoveNext();
            dict = enumrator.Current.Value.dict;
            if (dict.Count > 0)
            {
                int index = 0;
                items = new WishingTreeConfigItem[dict.Count];
                enumrator = dict.GetEnumerator();
                // The first tier starts at tap 1, and each later tier starts one past the previous
                // maxTaps.
                int minTaps = 1;
                WishingTreeConfigItem preItem = null;
                while (enumrator.MoveNext()) {
                    MTJSONObject o = enumrator.Current.Value;
                    WishingTreeConfigItem item = new WishingTreeConfigItem(o);
                    item.minTaps = minTaps;
                    minTaps = item.maxTaps + 1;
                    // Ribbon numbering restarts at 0 for the first row and whenever treeVersion
                    // changes; otherwise the next branch continues it one past the previous tier's
                    // maximum.
                    if (preItem == null || preItem.treeVersion != item.treeVersion)
                    {
                        item.realRibbonCountMin = 0;
                    }
                    if (preItem != null && preItem.treeVersion == item.treeVersion)
                    {
                        item.realRibbonCountMin = preItem.realRibbonCountMax + 1;
                    }

                    //计算上限值
                    item.realRibbonCountMax = item.realRibbonCountMin + (item.maxTaps - item.minTaps + 1) / item.tapsPerRibbon - 1;
                    // Example for the maximum computed above: tiers with maxTaps 10 then 30,
                    // tapsPerRibbon 5 and the same version cover taps 1-10 with ribbons 0-1, then
                    // taps 11-30 with ribbons 2-5; integer division drops leftover taps.
                    items[index] = item;
                    preItem = item;
                    ++index;
                }
            }
            else
            {
                MTDebug.LogError("WishingTreeConfig::Init: Config has no items.");
            }
        }
        else {
            MTDebug.LogError("WishingTreeConfig::Init: Config is null.");
        }
    }

    public WishingTreeConfigItem GetCurTreeConfigItem(int taps)
    {
        if (items == null || items.Length == 0)
        {
            MTDebug.LogError("wishing tree no config, return null");
            return null;
        }

        foreach (var item in items)
        {
            // Strict comparison: a tap count equal to a tier's maxTaps falls into the next tier,
            // e.g. with maxTaps 10 then 30, taps 9 gives the first tier and taps 10 the second.
            if (item.maxTaps > taps)
            {
                return item;
            }
        }

        // Tap counts at or past the last tier's maxTaps log an error and fall back to the final
        // tier.
        MTDebug.LogError("wishing tree tap out of range, return last item config:"+ taps);
        return items[items.Length-1];
    }
}
