using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One award: a kind of item (type), which one of that kind (subType: a PropsType, StartPropType,
/// AutoStartPropType, skin id or number of moves, or null), how many (num; minutes for unlimited lives and
/// unlimited start props), and where it comes from for tracking.
/// Written as json {"type": kind number, "subType": name, "num": n} or as text "id.num" with the
/// id of UserModel.GetSystemId.
/// </summary>
[Serializable]
public class SystemAwardItem
{
    public SysteItemType type;
    public object subType;
    public int num;
    public TrackGotSource trackSource = TrackGotSource.none;

    public SystemAwardItem()
    {
    }

    public SystemAwardItem(SysteItemType type, object subType, int num)
    {
        this.type = type;
        this.subType = subType == null ? null : UserModel.GetSystemItemSubtype(type, subType.ToString());
        this.num = num;
    }

    public SystemAwardItem(MTJSONObject json)
    {
        type = (SysteItemType)json.GetInt("type", 0);
        subType = UserModel.GetSystemItemSubtype(type, json.GetString("subType", string.Empty));
        num = json.GetInt("num", 0);
    }

    /// <summary>
    /// From text "id.num" ("Diamond.100", "StartProp-ColorBomb.1"); text that names no kind gives
    /// an award of nothing (num 0).
    /// </summary>
    public SystemAwardItem(string text, TrackGotSource source)
    {
        trackSource = source;
        int dot = text.LastIndexOf('.');
        string id = dot < 0 ? text : text.Substring(0, dot);
        if (dot < 0 || !int.TryParse(text.Substring(dot + 1), out num))
        {
            num = 0;
        }
        int dash = id.IndexOf('-');
        string kind = dash < 0 ? id : id.Substring(0, dash);
        if (!Enum.TryParse(kind, out type))
        {
            num = 0;
            return;
        }
        subType = dash < 0 ? null : UserModel.GetSystemItemSubtype(type, id.Substring(dash + 1));
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("type", (int)type);
        json.Set("subType", subType == null ? string.Empty : subType.ToString());
        json.Set("num", num);
        return json;
    }

    public string numToString()
    {
        return GetNumString(type, num);
    }

    /// <summary>
    /// The count as shown: unlimited lives as time ("30m", "2h"), anything else as the number.
    /// </summary>
    public static string GetNumString(SysteItemType type, int num)
    {
        if (type == SysteItemType.UnlimitEnergy)
        {
            if (num >= 60 && num % 60 == 0)
            {
                return (num / 60) + "h";
            }
            return num + "m";
        }
        return num.ToString();
    }

    /// <summary>
    /// Shown in the order of the kinds, then of the subtypes.
    /// </summary>
    public static int SortAwards(SystemAwardItem a, SystemAwardItem b)
    {
        int c = ((int)a.type).CompareTo((int)b.type);
        if (c != 0)
        {
            return c;
        }
        string sa = a.subType == null ? string.Empty : a.subType.ToString();
        string sb = b.subType == null ? string.Empty : b.subType.ToString();
        return string.CompareOrdinal(sa, sb);
    }
}
