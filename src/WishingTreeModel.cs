using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The visits (taps) each map's wishing tree has had, as the server counts them, and the visits
/// new since the player last saw the tree (visitInfoAddDic), which fly in as ribbons.
/// </summary>
public class WishingTreeModel : IDataModel
{
    public const string WISHING_TREE_TAPS_COUNT_CHANGE_EVENT = "WISHING_TREE_TAPS_COUNT_CHANGE_EVENT";

    /// <summary>The tree of a map; sent to the server as an int.</summary>
    public enum WishTreeType
    {
        InVaild = -1,
        House = 0,
        Island = 1,
        Downtown = 2,
    }

    private readonly Dictionary<WishTreeType, int> _visits = new Dictionary<WishTreeType, int>();
    public Dictionary<WishTreeType, int> visitInfoAddDic = new Dictionary<WishTreeType, int>();

    private UserModel _user;

    /// <summary>The tree of the map the player is on; InVaild off the three home maps.</summary>
    public static WishTreeType GetCurrentTreeType()
    {
        if (GameManager.Instance == null || GameManager.Instance.User == null)
        {
            return WishTreeType.InVaild;
        }
        switch (GameManager.Instance.User.CurrentMap)
        {
            case MapType.House:
                return WishTreeType.House;
            case MapType.Island:
                return WishTreeType.Island;
            case MapType.Downtown:
                return WishTreeType.Downtown;
        }
        return WishTreeType.InVaild;
    }

    public static WishingTreeConfig GetWishingTreeConfig(WishTreeType type)
    {
        switch (type)
        {
            case WishTreeType.House:
                return HouseWishTreeConfig.Current;
            case WishTreeType.Island:
                return IslandWishTreeConfig.Current;
            case WishTreeType.Downtown:
                return DowntownWishTreeConfig.Current;
        }
        return null;
    }

    /// <summary>A tree is there once its table has tiers.</summary>
    public static bool IsUnlock(WishTreeType type)
    {
        WishingTreeConfig config = GetWishingTreeConfig(type);
        return config != null && config.items != null && config.items.Length > 0;
    }

    /// <summary>The same rule on any player's map.</summary>
    public static bool IsUnlock(UserModel user, WishTreeType type)
    {
        return user != null && IsUnlock(type);
    }

    public int GetVisitsNum(WishTreeType type)
    {
        int visits;
        return _visits.TryGetValue(type, out visits) ? visits : 0;
    }

    public bool HasNewVisitorWishingTree(WishTreeType type)
    {
        int added;
        return visitInfoAddDic.TryGetValue(type, out added) && added > 0;
    }

    public void ResetWishingTreeLastVisibleCount(WishTreeType type)
    {
        visitInfoAddDic[type] = 0;
    }

    /// <summary>
    /// The server's count of the current tree's visits ("visits"); more visits than known are
    /// kept as new, and the trees are told the count.
    /// </summary>
    public void GetVisitsInfoResult(MTJSONObject res)
    {
        WishTreeType type = GetCurrentTreeType();
        if (type == WishTreeType.InVaild)
        {
            return;
        }
        int visits = res.GetInt("visits", GetVisitsNum(type));
        int added = visits - GetVisitsNum(type);
        if (added > 0)
        {
            int before;
            visitInfoAddDic.TryGetValue(type, out before);
            visitInfoAddDic[type] = before + added;
        }
        _visits[type] = visits;
        EventManager.ExecuteEvent<int>(WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, visits);
    }

    #region DataModel

    public string GetMainKey()
    {
        return "WishingTree";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    /// <summary>Kept locally; the server keeps its own count.</summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (type != UserDataSerializeType.LocalStore)
        {
            return null;
        }
        MTJSONObject data = MTJSONObject.CreateDict();
        foreach (KeyValuePair<WishTreeType, int> item in _visits)
        {
            data.Add("visits" + (int)item.Key, item.Value);
        }
        foreach (KeyValuePair<WishTreeType, int> item in visitInfoAddDic)
        {
            data.Add("added" + (int)item.Key, item.Value);
        }
        return data;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (type != UserDataDeserializeType.Local || jsonData == null)
        {
            return;
        }
        Reset();
        foreach (WishTreeType tree in new WishTreeType[] { WishTreeType.House, WishTreeType.Island, WishTreeType.Downtown })
        {
            if (jsonData.Get("visits" + (int)tree) != null)
            {
                _visits[tree] = jsonData.GetInt("visits" + (int)tree, 0);
            }
            if (jsonData.Get("added" + (int)tree) != null)
            {
                visitInfoAddDic[tree] = jsonData.GetInt("added" + (int)tree, 0);
            }
        }
    }

    public void Reset()
    {
        _visits.Clear();
        visitInfoAddDic.Clear();
    }

    public void ChangeUID()
    { }

    #endregion
}
