/*
 * Persists local promotion state as one JSON dictionary, keyed by each promotion's own main key.
 * On auto-save it writes every promotion's local user model into Data. On a database load it
 * adopts the incoming JSON. Reset clears Data and each local model, but only for the current user.
 */
using QuabeRex;
using QuabeRex.Utils;

public class LocalPromotionDataModelManager : IDataModel 
{
    private UserModel _user;
	public LocalPromotionDataModelManager()
	{
		
	}

	#region IDataModel implementation

	public MTJSONObject Data { get; set;}


    public string GetMainKey()
	{
        return "promotionData";
	}

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

	public MTJSONObject SerializeToJson(UserDataSerializeType type)
	{
		// Only auto-save returns the collected Data; any other serialize type yields a fresh empty
		// dictionary.
		if (type == UserDataSerializeType.AutoSave) 
		{
			if (PromotionManager.Instance != null) 
			{
                for (var i = 0; i < PromotionManager.Instance.promotions.Count; i++)
				{
                    var promotion = PromotionManager.Instance.promotions[i];
                    var localUserModel = promotion.userModel as PromotionLocalUserModelBase;
                    if (localUserModel != null)
                    {
                        // Relies on Data having been set by DeserializeFromJson first.
                        Data.Add(localUserModel.GetMainKey(), localUserModel.SerializeToJson(false));
                    }
				}
			}

			return Data;
		}

		return MTJSONObject.CreateDict();
	}

	public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
	{
		if (type == UserDataDeserializeType.LoadFromDB) 
		{
            Data = jsonData;
		}

        // A load that is not from the database keeps the existing Data, and if there is none yet
        // an empty dictionary is created.
        if (Data == null)
        {
            Data = MTJSONObject.CreateDict();
        }
	}
		
	public void Reset()
	{
        // Reset acts only when a user is set and that user is the current one.
        if (_user != null && _user.CurrUser == true)
        {
            Data = MTJSONObject.CreateDict();

            for (var i = 0; i < PromotionManager.Instance.promotions.Count; i++)
            {
                var promotion = PromotionManager.Instance.promotions[i];
                var localUserModel = promotion.userModel as PromotionLocalUserModelBase;
                if (localUserModel != null)
                {
                    localUserModel.Reset();
                }
            }
        }
    }

    public void ChangeUID()
    {
        
    }
    #endregion
}
