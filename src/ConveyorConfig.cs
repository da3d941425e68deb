/*
 * Describes a conveyor cell's entry and exit directions and its optional teleport in and out ids.
 * Data is read from and written to JSON, with directions stored as integers through DirectionUtil.
 * Teleport ids missing from the JSON become 0, the same as the default constructor, while
 * GetJsonData always writes all four keys.
 */
using UnityEngine;
using QuabeRex.Utils;
using System.Collections.Generic;

public class ConveyorConfig
{
    public Vector2 outDirection;
    public Vector2 inDirection;
    public int teleInId;
    public int teleOutId;

    public ConveyorConfig()
    {
        outDirection    = Vector2.zero;
        inDirection     = Vector2.zero;
        teleInId        = 0;
        teleOutId       = 0;
    }

    public ConveyorConfig(Dictionary<string, MTJSONObject> json)
    {
        outDirection    = DirectionUtil.intToV2(json["outDirection"].i);
        inDirection     = DirectionUtil.intToV2(json["inDirection"].i);

        // Only the teleport ids are optional; both direction keys must be present.
        if (json.ContainsKey("teleInId"))
        {
            teleInId     = json["teleInId"].i;
        }
        else
        {
            teleInId     = 0;
        }

        if (json.ContainsKey("teleOutId"))
        {
            teleOutId    = json["teleOutId"].i;
        }
        else
        {
            teleOutId    = 0;
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject md = MTJSONObject.CreateDict();
        md.Add("outDirection", DirectionUtil.v2ToInt(outDirection));
        md.Add("inDirection", DirectionUtil.v2ToInt(inDirection));
        md.Add("teleInId", teleInId);
        md.Add("teleOutId", teleOutId);
        return md;
    }
}
