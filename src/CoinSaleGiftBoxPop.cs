/// <summary>
/// The coin-sale gift box of the daily and good-neighbour sales: the same box as the feature
/// sale's (price, discount, rewards, locked while buying), from its own prefab.
/// </summary>
public class CoinSaleGiftBoxPop : CoinSaleFeatureGiftBoxPop
{
}
