using System.Linq;
using System.Reflection;

/// <summary>Names that the game's own code gives, read from its constants so that tests do not spell them out:
/// DeepLink's app-link scheme and the prefix of the game's IAP keys.</summary>
public static class GameNames
{
    /// <summary>A link in DeepLink's app-link scheme (its private const *_SCHEME that is neither http nor https),
    /// e.g. Link("award?key=K").</summary>
    public static string Link(string rest)
    {
        string scheme = typeof(DeepLink).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
            .Where(f => f.IsLiteral && f.Name.EndsWith("_SCHEME"))
            .Select(f => (string)f.GetRawConstantValue())
            .Single(s => s != "http" && s != "https");
        return scheme + "://" + rest;
    }

    /// <summary>The game's IAP key of an item: the store prefix of MonkeyBoxSaleController.IAP_KEY, then the item.</summary>
    public static string IapKey(string item)
    {
        string key = MonkeyBoxSaleController.IAP_KEY;
        return key.Substring(0, key.LastIndexOf('.') + 1) + item;
    }
}
