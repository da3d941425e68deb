using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Reading of an awards column of the activity tables: a list of awards, one award, or nothing.
/// </summary>
public static class SystemAwardList
{
    public static List<SystemAwardItem> Read(MTJSONObject json)
    {
        List<SystemAwardItem> awards = new List<SystemAwardItem>();
        if (json == null || json.isNull)
        {
            return awards;
        }
        if (json.isList)
        {
            foreach (MTJSONObject item in json.list)
            {
                if (item != null)
                {
                    awards.Add(new SystemAwardItem(item));
                }
            }
        }
        else
        {
            awards.Add(new SystemAwardItem(json));
        }
        return awards;
    }
}
