/*
 * Describes one bubble outlet by grid row, column and firing direction. The direction is kept as a
 * Vector2 and converted from and to an integer code through DirectionUtil when it is read from or
 * written to JSON.
 */
using UnityEngine;
using QuabeRex.Utils;
using System.Collections.Generic;

/// <summary>
/// 出泡口配置
/// </summary>
public class OutBubbleNozzleConfig
{
    public int row;//出泡口位置行坐标
    public int col;//出泡口位置列坐标
    public Vector2 direction;//出泡方向

    /// <summary>
    /// A row and column of -1 with a zero direction mark an outlet that has no position set.
    /// </summary>
    public OutBubbleNozzleConfig()
    {
        row = -1;
        col = -1;
        direction = Vector2.zero;
    }
    public OutBubbleNozzleConfig(int row, int col, Vector2 direction)
    {
        this.row = row;
        this.col = col;
        this.direction = direction;
    }
    public OutBubbleNozzleConfig(int row, int col, int direction)
    {
        this.row = row;
        this.col = col;
        this.direction = DirectionUtil.intToV2(direction);
    }
    /// <summary>
    /// The row, col and direction keys are all required, and the Dictionary indexer throws
    /// KeyNotFoundException if any is missing.
    /// </summary>
    public OutBubbleNozzleConfig(Dictionary<string, MTJSONObject> json)
    {
        row = json["row"].i;
        col = json["col"].i;
        direction = DirectionUtil.intToV2(json["direction"].i);
    }
    public MTJSONObject GetJsonData()
    {
        var jsonObj = MTJSONObject.CreateDict();
        jsonObj.Add("row", row);
        jsonObj.Add("col", col);
        jsonObj.Add("direction", DirectionUtil.v2ToInt(direction));
        return jsonObj;
    }
}
