using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// How a seed's fish choose their targets: {"priorityBasedOnRemainNum": bool,
/// "forcedElementType": int, "forcedObstacleType": int}; the forced types, when set, go first.
/// </summary>
public class FishTargetFinderConfig
{
    public bool priorityBasedOnRemainNum;
    public ElementType forcedElementType = ElementType.None;
    public ObstacleType forcedObstacleType = ObstacleType.None;

    public FishTargetFinderConfig()
    {
    }

    public FishTargetFinderConfig(Dictionary<string, MTJSONObject> json)
    {
        MTJSONObject jo = new MTJSONObject(json);
        priorityBasedOnRemainNum = jo.GetBool("priorityBasedOnRemainNum", false);
        forcedElementType = (ElementType)jo.GetInt("forcedElementType", 0);
        forcedObstacleType = (ObstacleType)jo.GetInt("forcedObstacleType", 0);
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject jo = MTJSONObject.CreateDict();
        jo.Add("priorityBasedOnRemainNum", priorityBasedOnRemainNum);
        jo.Add("forcedElementType", (int)forcedElementType);
        jo.Add("forcedObstacleType", (int)forcedObstacleType);
        return jo;
    }
}
