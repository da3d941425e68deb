/*
 * Declares read-only contracts for in-app purchase items. An item carries a key, an id, a tag, a
 * grade and awards, and may link to a second item that gives its origin price. Prices come both as
 * display strings and as doubles. Two interfaces extend it, one with a shop order and one with
 * interval, duration and coin fields.
 */
using System.Collections.Generic;

public interface IGameIapItem
{
	string iapKey { get; }
	string iapId { get; }
	IAPTag iapTag { get; }
	string originPriceIapKey { get; }
	int type { get; }
	int grade { get; }
	int gradeLevel { get; }
	float defaultPrice { get; }
	string icon { get; }
	IGameIapItem originPriceIapItem { get; }
	string originPriceIapId { get; }
	string priceString { get; }
	string originPriceString { get; }
	double priceDouble { get; }
	double originPriceDouble { get; }
	List<SystemAwardItem> awardItems { get; }
	string GetOffStr();
	bool PriceAvailable();
	int GetAwardItemCount(SysteItemType itemType, object subType);
}

public interface IGameShopIapItem : IGameIapItem
{
	int order { get; }
}

public interface IGoodNeighbourIAPItem : IGameIapItem
{
	int IntervalTimeStart { get; }
	int IntervalTimeEnd { get; }
	int DurationTime { get; }
	int ComeOutCoins { get; }
	int GetIntervalTime();
}
