/*
 * Holds one element's editor settings and converts them to and from level JSON. Bomb, HoneyJar and
 * Waffle keep their variant both as subType and in a type-specific enum field. Init(json) copies
 * subType into that field, and GetJsonData copies the field back into subType before writing, so
 * edits to the enum take effect. GetResource builds the prefab name the cell view loads, and
 * SubPropertyChanged lets a listener react to edits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EditorTool
{
    public class EditorElementConfig : MonoBehaviour
    {
        public ElementType type;
        public ElementColor color;
        [HideInInspector]
        public int subType;
        [HideInInspector]
        public BombType bombType;
        [HideInInspector]
        public HoneyJarType honeyJarType;
        [HideInInspector]
        public WaffleType waffleType;
        public int hp;

        [HideInInspector]
        public int rowSpan;
        [HideInInspector]
        public int colSpan;

        public PropertyChanged PropertyChangeEvent;

        public void Init()
        {
            type = ElementType.Jelly;
            subType = 1;
            color = ElementColor.Red;
            bombType = BombType.Horizontal;
            honeyJarType = HoneyJarType.None;
            waffleType = WaffleType.Normal;
            hp = 1;
            rowSpan = 1;
            colSpan = 1;
        }

        /// <summary>
        /// Leaves bombType, honeyJarType and waffleType as they were; subType becomes 0.
        /// </summary>
        public void Init(ElementType type, ElementColor color)
        {
            subType = 0;
            hp = 1;
            rowSpan = 1;
            colSpan = 1;
            this.type = type;
            this.color = color;
        }

        /// <summary>
        /// The bomb variant is stored twice, as bombType and as its int value in subType.
        /// </summary>
        public void Init(BombType bombType, ElementColor color)
        {
            type = ElementType.Bomb;
            hp = 1;
            rowSpan = 1;
            colSpan = 1;
            subType = (int)bombType;
            this.bombType = bombType;
            this.color = color;
        }

        /// <summary>
        /// Only type is required; missing optional keys default to subType 0, colour None, hp 1 and
        /// spans 1.
        /// </summary>
        public void Init(Dictionary<string, QuabeRex.Utils.MTJSONObject> json)
        {
            type = (ElementType)json["type"].i;

            if (json.ContainsKey("subType"))
            {
                subType = json["subType"].i;
            }
            else
            {
                subType = 0;
            }

            if (json.ContainsKey("color"))
            {
                color = (ElementColor)json["color"].i;
            }
            else
            {
                color = ElementColor.None;
            }

            if (json.ContainsKey("hp"))
            {
                hp = json["hp"].i;
            }
            else
            {
                hp = 1;
            }

            if (json.ContainsKey("rowSpan"))
            {
                rowSpan = json["rowSpan"].i;
            }
            else
            {
                rowSpan = 1;
            }

            if (json.ContainsKey("colSpan"))
            {
                colSpan = json["colSpan"].i;
            }
            else
            {
                colSpan = 1;
            }

            if (type == ElementType.Bomb)
            {
                bombType = (BombType)subType;
            }
            else if (type == ElementType.HoneyJar)
            {
                honeyJarType = (HoneyJarType)subType;
            }
            else if (type == ElementType.Waffle)
            {
                waffleType = (WaffleType)subType;
            }

        }



        /// <summary>
        /// Joins the type name and colour name, with no colour part for None; for example, Jelly
        /// and Red give JellyRed. Fish with subType 3 gets a Square prefix, and any other positive
        /// subType gets a Line prefix, as in LineFishRed. Bomb puts the BombType name for subType
        /// between type and colour, and subType 4 drops the colour.
        /// </summary>
        public string GetResource()
        {
            var color_str = "";
            if (color == ElementColor.None)
            {
                color_str = "";
            }
            else
            {
                color_str = color.ToString();
            }
            String res = type.ToString() + color_str;
            switch (type)
            {
                case ElementType.Fish:
                    if (subType > 0)
                    {
                        res = (subType == 3 ? "Square" : "Line") + res;
                    }
                    break;
                case ElementType.Bomb:
                    if (subType == 4)
                    {
                        res = type.ToString() + (BombType)subType;
                    }
                    else
                    {
                        res = type.ToString() + (BombType)subType + color_str;
                    }
                    break;
            }

            return res;
        }

        /// <summary>
        /// 转换成level json数据
        /// </summary>
        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {

            var dict = QuabeRex.Utils.MTJSONObject.CreateDict();
            dict.Add("type", (int)type);
            dict.Add("color", (int)color);
            // Writing the enum back changes the subType field itself, not only the JSON output.
            if (type == ElementType.Bomb)
            {
                subType = (int)bombType;
            }
            else if (type == ElementType.HoneyJar)
            {
                subType = (int)honeyJarType;
            }
            else if (type == ElementType.Waffle)
            {
                subType = (int)waffleType;
            }

            //sublType以int保存
            if (subType > 0 && type != ElementType.Jelly)
            {
                dict.Add("subType", subType);
            }

            //特殊编辑器属性的处理
            if (hp > 1 && type != ElementType.Jelly)
            {
                dict.Add("hp", hp);
            }
            // Spans of 1 or less are omitted and read back as 1.
            if (rowSpan > 1)
            {
                dict.Add("rowSpan", rowSpan);
            }
            if (colSpan > 1)
            {
                dict.Add("colSpan", colSpan);
            }
            return dict;
        }

        /// <summary>
        /// Invokes PropertyChangeEvent only when a handler is attached, so a call with no listener
        /// does nothing.
        /// </summary>
        public void SubPropertyChanged()
        {
            if (PropertyChangeEvent != null)
            {
                PropertyChangeEvent();
            }
        }

        public delegate void PropertyChanged();

    }

}
