/*
 * Pairs an element type with a maxIn count and converts the pair to and from a JSON dictionary.
 */
using System.Collections.Generic;

namespace EditorTool
{
    public class EditorGeneratorControllerCell
    {
        /// <summary>
        /// 配置type
        /// </summary>
        public ElementType type;
        /// <summary>
        /// 做多生产
        /// </summary>
        public int maxIn;

        public EditorGeneratorControllerCell()
        {
            type = ElementType.Jelly;
            maxIn = 0;
        }
  
        /// <summary>
        /// A missing key leaves that field at its default: maxIn 0, and enum value 0 for type,
        /// which need not be the Jelly that the other constructor sets.
        /// </summary>
        public EditorGeneratorControllerCell(Dictionary<string, QuabeRex.Utils.MTJSONObject> jo)
        {
            if (jo.ContainsKey("type"))
            {
                type = (ElementType)jo["type"].i;
            }
            if (jo.ContainsKey("maxIn"))
            {
                this.maxIn = jo["maxIn"].i;
            }
        }


        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {
            var dict = QuabeRex.Utils.MTJSONObject.CreateDict();
            dict.Add("type", (int)type);
            dict.Add("maxIn", maxIn);
            return dict;
        }
    }
}
