using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using Direction = QuabeRex.Utils.Direction;

/// <summary>
/// An element as level data gives it: {"type", "subType", "color", "hp", "rowSpan", "colSpan",
/// "targetColor", "targetColor2", "targetNum", "colorGroupId", "direction"}; only "type" is
/// required, the others default to 0, None, hp 1 and spans of 1.
/// </summary>
public class ElementConfig
{
    public ElementType type = ElementType.None;
    public int subType = 0;
    public ElementColor color = ElementColor.None;
    public int hp = 1;
    public int rowSpan = 1;
    public int colSpan = 1;
    public ElementColor targetColor = ElementColor.None;
    public ElementColor targetColor2 = ElementColor.None;
    public int targetNum = 0;
    public int colorGroupId = 0;
    public Direction direction = Direction.None;

    public ElementConfig()
    {
    }

    public ElementConfig(ElementType type, ElementColor color, int hp, int subType)
    {
        this.type = type;
        this.color = color;
        this.hp = hp;
        this.subType = subType;
    }

    public ElementConfig(Dictionary<string, MTJSONObject> json)
    {
        type = (ElementType)json["type"].i;
        subType = GetInt(json, "subType", 0);
        color = (ElementColor)GetInt(json, "color", 0);
        hp = GetInt(json, "hp", 1);
        rowSpan = GetInt(json, "rowSpan", 1);
        colSpan = GetInt(json, "colSpan", 1);
        targetColor = (ElementColor)GetInt(json, "targetColor", 0);
        targetColor2 = (ElementColor)GetInt(json, "targetColor2", 0);
        targetNum = GetInt(json, "targetNum", 0);
        colorGroupId = GetInt(json, "colorGroupId", 0);
        direction = (Direction)GetInt(json, "direction", (int)Direction.None);
    }

    static int GetInt(Dictionary<string, MTJSONObject> json, string key, int def)
    {
        MTJSONObject value;
        return json.TryGetValue(key, out value) && value != null && !value.isNull ? value.i : def;
    }

    /// <summary>Writes only what differs from the defaults, besides the type.</summary>
    public MTJSONObject GetJsonData()
    {
        MTJSONObject jo = MTJSONObject.CreateDict();
        jo.Add("type", (int)type);
        if (subType != 0) jo.Add("subType", subType);
        if (color != ElementColor.None) jo.Add("color", (int)color);
        if (hp != 1) jo.Add("hp", hp);
        if (rowSpan != 1) jo.Add("rowSpan", rowSpan);
        if (colSpan != 1) jo.Add("colSpan", colSpan);
        if (targetColor != ElementColor.None) jo.Add("targetColor", (int)targetColor);
        if (targetColor2 != ElementColor.None) jo.Add("targetColor2", (int)targetColor2);
        if (targetNum != 0) jo.Add("targetNum", targetNum);
        if (colorGroupId != 0) jo.Add("colorGroupId", colorGroupId);
        if (direction != Direction.None) jo.Add("direction", (int)direction);
        return jo;
    }

    /// <summary>
    /// The element types that take the level's skin (Halloween, Beach …): the plain jellies, whose
    /// art each skin replaces. Null in a level of the normal skin or outside a level.
    /// </summary>
    public static List<ElementType> GetCurLevelSkinTypeList()
    {
        if (LevelController.Current == null || LevelController.Current.levelSkinType == LevelSkinType.Normal)
        {
            return null;
        }
        return new List<ElementType> { ElementType.Jelly, ElementType.MarkedJelly };
    }
}
