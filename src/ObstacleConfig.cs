/*
 * Holds one obstacle's type, hp, color and subtype. It can be built with defaults, from explicit
 * values, or from a parsed JSON dictionary, and GetJsonData writes all four fields back into a
 * JSON dictionary.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
public class ObstacleConfig
{
    // 障碍类型
    public ObstacleType type;

    // 障碍血量 
    public int hp;

    // 颜色
    public ElementColor color;

    // 子类型(比如led多格)
    public int subType;

    public ObstacleConfig()
    {
        type = ObstacleType.None;
        color = ElementColor.None;
        hp = 0;
        subType = 0;
    }
    /// <summary>
    /// This constructor does not set color, so it keeps the enum's zero value.
    /// </summary>
    public ObstacleConfig(ObstacleType type, int hp, int subType)
    {
        this.type = type;
        this.hp = hp;
        this.subType = subType;
    }
    public ObstacleConfig(Dictionary<string, MTJSONObject> json)
    {
        // type is required, and the Dictionary indexer throws KeyNotFoundException if it is
        // missing.
        type = (ObstacleType)json["type"].i;
        if (json.ContainsKey("hp"))
        {
            hp = json["hp"].i;
        }
        else
        {
            // A missing hp defaults to 1 here, while the parameterless constructor uses 0.
            hp = 1;
        }
        if (json.ContainsKey("color"))
        {
            color = (ElementColor)json["color"].i;
        }
        else
        {
            color = ElementColor.None;
        }
        if (json.ContainsKey("subType"))
        {
            subType = json["subType"].i;
        }
        else
        {
            subType = 0;
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject obj = MTJSONObject.CreateDict();
        obj.Add("type", (int)type);
        obj.Add("hp", hp);
        obj.Add("color", color);
        obj.Add("subType", subType);
        return obj;
    }
}
