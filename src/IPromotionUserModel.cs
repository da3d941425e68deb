/*
 * Saved per-player promotion state: auto-show and refresh timestamps, pre-open, open and closed
 * flags, remaining times, purchased gift keys, and JSON save and load through MTJSONObject.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public interface IPromotionUserModel
{
    long LastAutoShowMainUITime { get; set; }
    bool IsPromotionPreopened { get; set; }
    bool IsPromotionOpened { get; set; }
    long LastRefreshTime { get; set; }
    double TimeLeft { get; set; }
    double PreopenTimeLeft { get; set; }
    bool IsClosed { get; set; }
    HashSet<string> PurchasedIAPKeys { get; }

    void OnPurchasedGift(string giftIapKey);
    string GetMainKey();

    void SetCompleted();

    MTJSONObject SerializeToJson(bool clear = false);
    void DeserializeFromJson(MTJSONObject jsonData);
}
