/*
 * Saved player data for the monkey box sale: purchase count, unopened box count, activity id and
 * the indices of awards already received. Saving writes into a cached JSON dict and returns null
 * when the linked user is not the current one. Loading reads the same keys with 0 as the default,
 * and falls back to Reset when the data is null.
 */
using UnityEngine;
using QuabeRex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeRex;

public class MonkeyBoxSaleServerUserModel : IDataModel
{
    /// <summary>
    /// Kept free of duplicates by AddAwardAlreadyGet.
    /// </summary>
    private List<int> _awardsAlreadyGet = new List<int>();
    public int purchaseTimes;
    public int boxNotOpenCount;
    public int activityID;

    public bool IsAwardAlreadyGet(int index)
    {
        return _awardsAlreadyGet.Contains(index);
    }

    public void AddAwardAlreadyGet(int index)
    {
        if (!_awardsAlreadyGet.Contains(index))
            _awardsAlreadyGet.Add(index);
    }

    /// <summary>
    /// Builds a new array on each call, so callers cannot change the stored list.
    /// </summary>
    public int[] awardsAlreadyGet
    {
        get
        {
            return _awardsAlreadyGet.ToArray();
        }
    }

    public string GetMainKey()
    {
        return "MonkeyBoxSale";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    private UserModel _user;

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    private MTJSONObject _data;

    /// <summary>
    /// SetUserModel must have run before this, since _user is read first.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!_user.CurrUser)
        {
            return null;
        }

        if (_data == null)
        {
            _data = MTJSONObject.CreateDict();
        }

        // Keys are added to the dict loaded or created earlier rather than to a new object.
        var jsonData = _data;
        jsonData.Add("purchaseTimes", purchaseTimes);
        jsonData.Add("boxNotOpenCount", boxNotOpenCount);
        jsonData.Add("activityID", activityID);
        
        var awardArray = MTJSONObject.CreateList();
        for(int i = 0; i < _awardsAlreadyGet.Count; ++i)
        {
            awardArray.Add(new MTJSONObject(_awardsAlreadyGet[i]));
        }
        jsonData.Add("awardsAlreadyGet", awardArray);
        
        return jsonData;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData != null)
        {
            // Loaded data is applied whether or not a dict already exists.
            _data = jsonData;
            purchaseTimes = _data.GetInt("purchaseTimes", 0);
            boxNotOpenCount = _data.GetInt("boxNotOpenCount", 0);
            activityID = _data.GetInt("activityID", 0);
            _awardsAlreadyGet.Clear();
            var awardArray = _data.Get("awardsAlreadyGet");
            for (int i = 0; i < awardArray.count; ++i)
            {
                // Each element's integer value is taken as an award index.
                var index = awardArray.Get(i).i;
                _awardsAlreadyGet.Add(index);
            }
        }
        else
        {
            Reset();
        }
    }

    /// <summary>
    /// Only acts for the current user. It clears the dict, the purchase count and the award list,
    /// and leaves boxNotOpenCount and activityID as they are.
    /// </summary>
    public void Reset()
    {
        if (_user != null && _user.CurrUser)
        {
            _data = MTJSONObject.CreateDict();
            purchaseTimes = 0;
            _awardsAlreadyGet.Clear();
        }
    }

    public void ChangeUID()
    {

    }
}
