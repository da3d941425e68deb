using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The shared weights of the elements that generators drop: a list of
/// {"element": ElementConfig, "weight": n}.
/// </summary>
public class WeightedItemsConfig
{
    public Dictionary<ElementConfig, int> weights = new Dictionary<ElementConfig, int>();

    public WeightedItemsConfig()
    {
    }

    public WeightedItemsConfig(List<MTJSONObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            weights.Add(new ElementConfig(list[i]["element"].dict), list[i]["weight"].i);
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject jo = MTJSONObject.CreateList();
        foreach (KeyValuePair<ElementConfig, int> kv in weights)
        {
            MTJSONObject item = MTJSONObject.CreateDict();
            item.Add("element", kv.Key.GetJsonData());
            item.Add("weight", kv.Value);
            jo.Add(item);
        }
        return jo;
    }
}
