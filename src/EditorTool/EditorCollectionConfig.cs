/*
 * Holds a collection's type, facing, anchor cell and span in the level editor, and converts it to
 * and from level JSON. Init(json) reads the same six keys that GetJsonData writes, with direction
 * stored as an int and turned back through DirectionUtil.intToDir. GetResource gives the prefab
 * name the cell view loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EditorTool
{
    public class EditorCollectionConfig : MonoBehaviour
    {
        public CollectionType type;
        public QuabeRex.Utils.Direction direction;

        [HideInInspector]
        public int row;
        [HideInInspector]
        public int col;

        public int rowSpan;
        public int colSpan;

        /// <summary>
        /// Sets only the type; direction, row, col and spans keep whatever they held.
        /// </summary>
        public void Init()
        {
            type = CollectionType.Bear;
        }

        //初始化数据
        public void Init(CollectionType type, int row, int col, int rowSpan, int colSpan)
        {
            this.type = type;
            this.row = row;
            this.col = col;
            this.rowSpan = rowSpan;
            this.colSpan = colSpan;
        }

        /// <summary>
        /// Every key is read with the dictionary indexer, so all six must be present or a
        /// KeyNotFoundException is thrown.
        /// </summary>
        public void Init(Dictionary<string, QuabeRex.Utils.MTJSONObject> json)
        {
            type = (CollectionType)json["type"].i;
            row = json["row"].i;
            col = json["col"].i;
            rowSpan = json["rowSpan"].i;
            colSpan = json["colSpan"].i;
            direction = QuabeRex.Utils.DirectionUtil.intToDir(json["direction"].i);

        }



        public string GetResource()
        {
            return type.ToString();
        }

        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {
            var dict = QuabeRex.Utils.MTJSONObject.CreateDict();
            dict.Add("type", (int)type);
            dict.Add("row", row);
            dict.Add("col", col);
            dict.Add("rowSpan", rowSpan);
            dict.Add("colSpan", colSpan);
            dict.Add("direction", (int)direction);
            return dict;
        }
    }
}
