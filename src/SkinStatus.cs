using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One player's skins of one map object (or skin group): the skins owned (the table's free ones
/// count as owned), those got but not looked at yet in the skin panel, and the skin shown. The
/// shown skin is -1 until one is chosen (GetRealCurrSkinIndex); CurrSkin reads that as skin 0,
/// the object's first look.
/// </summary>
public class SkinStatus
{
    private readonly UserModel _user;
    private readonly string _id;
    private readonly List<int> _ownSkins = new List<int>();
    private readonly List<int> _newUnlockSkins = new List<int>();
    private int _currSkin = -1;

    public SkinStatus(UserModel user, string id)
    {
        _user = user;
        _id = id;
    }

    public int CurrSkin
    {
        get { return _currSkin < 0 ? 0 : _currSkin; }
        set
        {
            if (_currSkin != value)
            {
                _currSkin = value;
                _user.SyncIsDirty = true;
            }
        }
    }

    public int GetRealCurrSkinIndex()
    {
        return _currSkin;
    }

    public bool IsOwnSkin(int index)
    {
        if (_ownSkins.Contains(index))
        {
            return true;
        }
        SkinInfoItem info = SkinConfig.Current.GetSkinInfoItemBySkinID(_id, index);
        return info != null && info.initFree;
    }

    public void GotSkin(int index, TrackGotSource source)
    {
        if (!_ownSkins.Contains(index))
        {
            _ownSkins.Add(index);
            _ownSkins.Sort();
        }
        if (!_newUnlockSkins.Contains(index))
        {
            _newUnlockSkins.Add(index);
        }
        _user.SyncIsDirty = true;
    }

    /// <summary>The skins owned, in order (of a skin group: those unlocked together).</summary>
    public List<int> UnlockSkins
    {
        get { return _ownSkins; }
    }

    /// <summary>Owns the skin without marking it new.</summary>
    public void UnlockSkin(int index, TrackGotSource source)
    {
        if (!_ownSkins.Contains(index))
        {
            _ownSkins.Add(index);
            _ownSkins.Sort();
            _user.SyncIsDirty = true;
        }
    }

    public bool IsNewUnlockSkin(int index)
    {
        return _newUnlockSkins.Contains(index);
    }

    public void RemoveNewUnlockSkin(int index)
    {
        if (_newUnlockSkins.Remove(index))
        {
            _user.SyncIsDirty = true;
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("curr", _currSkin);
        json.Set("own", IntsToJson(_ownSkins));
        json.Set("new", IntsToJson(_newUnlockSkins));
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        if (json == null)
        {
            return;
        }
        _currSkin = json.GetInt("curr", _currSkin);
        JsonToInts(json.Get("own"), _ownSkins);
        JsonToInts(json.Get("new"), _newUnlockSkins);
    }

    private static MTJSONObject IntsToJson(List<int> values)
    {
        MTJSONObject list = MTJSONObject.CreateList();
        foreach (int value in values)
        {
            list.Add(value);
        }
        return list;
    }

    private static void JsonToInts(MTJSONObject json, List<int> values)
    {
        values.Clear();
        if (json != null && json.isList)
        {
            foreach (var value in json.list)
            {
                values.Add(value.i);
            }
        }
    }
}
