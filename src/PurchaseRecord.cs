/*
 * Records one in-app purchase: when it happened, the level, the price and the purchase item's id
 * and key. A record is either built from a purchase item at the moment of purchase or restored
 * from JSON. SerializeToJson writes the same five keys that DeserializeFromJson reads.
 */
using QuabeRex.Utils;
using QuabeRex;

public class PurchaseRecord
{
	static public string PurchaseRecordUpdateEvent = "PurchaseRecordUpdate";

	private long _time = 0;

	public long Time
	{
		get
		{
			return _time;
		}
	}

	private int _level = 0;

	public int Level
	{
		get
		{
			return _level;
		}
	}

	private int _price = 0;

	public int Price
	{
		get
		{
			return _price;
		}
	}

	private string _iapId;

	public string IapId
	{
		get
		{
			return _iapId;
		}
	}

	private string _iapKey;

	public string IapKey
	{
		get
		{
			return _iapKey;
		}
	}

	/// <summary>
	/// Leaves zero or null fields until DeserializeFromJson fills them.
	/// </summary>
	public PurchaseRecord()
	{
	}

	public PurchaseRecord(IGameIapItem item, int level)
	{
		// The timestamp is taken in UTC when the record is created.
		_time = TimeUtil.GetUTCTimestamp(true);
		_level = level;
		_iapKey = item.iapKey;
		_iapId = item.iapId;
		// The cast drops any fractional part of the price, so 4.99 would be stored as 4.
		_price = (int)item.defaultPrice;
	}

	public void DeserializeFromJson(MTJSONObject curJson)
	{
		_time = curJson["time"].l;
		_level = curJson["level"].i;
		_price = curJson["price"].i;
		_iapId = curJson["iapId"].s;
		_iapKey = curJson["iapKey"].s;
	}

	public MTJSONObject SerializeToJson()
	{
		MTJSONObject curJset = MTJSONObject.CreateDict();
		curJset.Set("time", _time, true);
		curJset.Set("level", _level, true);
		curJset.Set("price", _price, true);
		curJset.Set("iapId", _iapId, true);
		curJset.Set("iapKey", _iapKey, true);
		return curJset;
	}
}
