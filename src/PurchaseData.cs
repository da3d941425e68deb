/*
 * Keeps purchase records in a list owned by a lazily created singleton and converts them to and
 * from a JSON list. Each record holds the price in hundredths, a UTC timestamp, the level and IAP
 * id at purchase time, and a grade. RecordPurchase appends one record, while loading from JSON
 * replaces the whole list.
 */
using QuabeRex.Utils;
using System.Collections.Generic;

public struct PurchaseHostoryItem {
    public int price {get; private set; }
    /// <summary>
    /// Converts hundredths back to a decimal price: 499 gives 4.99.
    /// </summary>
    private double priceDouble { get { return price / 100.0; } }
    public int time { get; private set;}
    public int level { get; private set; }
    public string IAPId;
    public int grade;
    public PurchaseHostoryItem(string IapId)
    {
        time = (int) TimeUtil.GetUTCTimestamp(true);
        level = GameManager.Instance.User.LevelStatus.Level;
        IAPId = IapId;
        // Price is kept as whole hundredths, so 4.99 becomes 499; the int cast drops any fraction
        // left after multiplying.
        price = (int) (QuabeRex.Purchase.SolreTraManager.Instance.PriceDoubleOfItem(IapId) * 100);
        grade = 1;
    }



    // 将JSON格式数据解析为购买记录数据
    public void DeserializeFromJson(MTJSONObject Data)
    {
        Dictionary<string, MTJSONObject> dataDict = Data.dict;
        // Every key must be present, because the dictionary indexer throws on a missing key.
        price = dataDict["price"].i;
        time = dataDict["time"].i;
        level = dataDict["level"].i;
        IAPId = dataDict["IAPId"].s;
        grade = dataDict["grade"].i;
    }

    // 将购买记录数据解析为JSON格式数据
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject Data = MTJSONObject.CreateDict();
        Data.Add("price", price);
        Data.Add("time", time);
        Data.Add("level", level);
        Data.Add("IAPId", IAPId);
        Data.Add("grade", grade);
        return Data;
    }

}

public class PurchaseDataManager {
    private List<PurchaseHostoryItem> PurchaseHostory;
	public static PurchaseDataManager _instance = null;
	private PurchaseDataManager () {

         PurchaseHostory = new List<PurchaseHostoryItem>();
    }

//Singleton
	public static PurchaseDataManager Current
	{
	get {
		if (_instance == null) {
			_instance = new PurchaseDataManager ();
		}
		
		return _instance;
	}
	}

    public void RecordPurchase(PurchaseHostoryItem aPurchase){
         PurchaseHostory.Add(aPurchase);
    }

    public List<PurchaseHostoryItem> GetPurchaseHostory(){
        // Returns the live list rather than a copy, so changes made by callers alter the stored
        // history.
        return PurchaseHostory;
    }
    public void DeserializeFromJson(MTJSONObject Data)
    {
        if (Data != null)
        {
            // Null input leaves the history as it is; otherwise the list is cleared first so
            // loading replaces it rather than appending.
            PurchaseHostory.Clear();
           
            List<MTJSONObject>  arrayDict = Data.list;

            foreach (MTJSONObject item in arrayDict) {
                // A default struct is filled field by field, because the constructor would read
                // current game state and prices.
                PurchaseHostoryItem historyItem = new PurchaseHostoryItem();
                historyItem.DeserializeFromJson(item);
                PurchaseHostory.Add(historyItem);
            }
            
        }
    }

    // 将购买记录数据解析为JSON格式数据
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject Data = MTJSONObject.CreateList();
        foreach (var item in PurchaseHostory)
        {
            Data.Add(item.SerializeToJson());
        }
        return Data;
    }

    public void Reset(){
        PurchaseHostory.Clear();
    }
}
