/*
 * Holds one collectible placed on the board: its type, facing, grid cell, row and column span, and
 * occurrence kind. The JSON constructor and GetJsonData use the same key names and store the
 * direction as an integer through DirectionUtil. GetKeyByTypeAndSpan builds a lookup string from
 * type and span that does not depend on which way the span is oriented.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class CollectionConfig
{
    public CollectionType   type;
    public Vector2          dir;
    public int              row;
    public int              col;
    public int              rowSpan;
    public int              colSpan;
    public OccurrenceType   occurrence;

    public CollectionConfig()
    {
        type        = CollectionType.None;
        dir         = Vector2.up;
        row         = 0;
        col         = 0;
        rowSpan     = 0;
        colSpan     = 0;
        occurrence  = OccurrenceType.Possible;
    }

    public CollectionConfig(CollectionType type, Vector2 curDir, int row, int col, int rowSpan, int colSpan, OccurrenceType occurrence)
    {
        this.type        = type;
        this.dir         = curDir;
        this.row         = row;
        this.col         = col;
        this.rowSpan     = rowSpan;
        this.colSpan     = colSpan;
        this.occurrence  = occurrence;
    }

    public CollectionConfig(Dictionary<string,MTJSONObject> json, int row = -1, int col = -1)
    {
        this.type       = (CollectionType)json["type"].i;
        this.dir        = DirectionUtil.intToV2(json["direction"].i);
        // A row or col argument of -1 means "read it from the JSON"; any other value replaces the
        // stored cell, so the same data can be placed at a new position.
        this.row        = (row == -1) ? json["row"].i : row;
        this.col        = (col == -1) ? json["col"].i : col;
        this.rowSpan    = json["rowSpan"].i;
        this.colSpan    = json["colSpan"].i;

        // When "occurrence" is absent the value falls back to Possible, matching the default
        // constructor.
        if (json.ContainsKey("occurrence"))
        {
            this.occurrence = (OccurrenceType)json["occurrence"].i;
        }
        else
        {
            this.occurrence = OccurrenceType.Possible;
        }
    }

    static public string GetKeyByTypeAndSpan(CollectionConfig config)
    {
        return GetKeyByTypeAndSpan(config.type, config.rowSpan, config.colSpan);
    }

    static public string GetKeyByTypeAndSpan(CollectionType type_, int rowSpan_, int colSpan_)
    {
        // The larger span always comes first, so the same type spanning 1x2 or 2x1 gives one key:
        // type T with rowSpan 1 and colSpan 2 yields "T_2_1", and so does rowSpan 2 with colSpan
        // 1. CollectRandomConfigUnit.ParseConf splits keys in this type_span_span form.
        int maxSpan = Mathf.Max(rowSpan_, colSpan_);
        int minSpan = Mathf.Min(rowSpan_, colSpan_);
        return type_.ToString() + "_" + maxSpan + "_" + minSpan;
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject md = MTJSONObject.CreateDict();
        md.Add("type",      (int)type);
        md.Add("direction", DirectionUtil.v2ToInt(dir));
        md.Add("row",       row);
        md.Add("col",       col);
        md.Add("rowSpan",   rowSpan);
        md.Add("colSpan",   colSpan);
        md.Add("occurrence", occurrence);
        return md;
    }
}
