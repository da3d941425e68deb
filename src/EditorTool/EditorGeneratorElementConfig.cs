/*
 * Describes one weighted entry a generator can produce, with optional per-colour weights, and
 * converts it to and from level JSON. Bomb variants are folded into GeneratorElementType values
 * from 10000 upward on reading and split back into type and subType on writing. Every other
 * element type keeps its numeric value. allWeights has one slot per ElementColor name except one,
 * and is written only when useCustom is set and some weight is non-zero.
 */
using System;
using System.Collections.Generic;

namespace EditorTool
{
    public class EditorGeneratorElementConfig
    {
        public GeneratorElementType type;
        public int weight;//权重值
        public bool useCustom;//是否使用自定义色调配置
        public int[] allWeights;

        public EditorGeneratorElementConfig(Dictionary<String, QuabeRex.Utils.MTJSONObject> jo)
        {
            //type
            ElementType t = (ElementType)jo["type"].i;
            if (t == ElementType.Bomb)
            {
                //子类型
                int subType = 0;
                if (jo.ContainsKey("subType"))
                {
                    subType = (int)jo["subType"].i;
                }
                // subType 1 maps to 10000, 2 to 10001 and so on; a Bomb without a positive subType
                // becomes the plain Bomb value.
                if (subType > 0)
                {
                    type = (GeneratorElementType)(10000 + subType - 1);
                }
                else
                {
                    type = GeneratorElementType.Bomb;
                }
            }
            else
            {
                // The cast by number relies on non-bomb ElementType values matching
                // GeneratorElementType values.
                type = (GeneratorElementType)t;
            }

            //weight
            if (jo.ContainsKey("weight"))
            {
                // Without a weight key the field stays 0, unlike the 1000 that the parameterless
                // constructor sets.
                this.weight = (int)jo["weight"].i;
            }

            if (jo.ContainsKey("useCustom"))
            {
                this.useCustom = (bool)jo["useCustom"].b;
            }
            else
            {
                this.useCustom = false;
            }

            //colorWeight
            int colorTypeCount = Enum.GetNames(typeof(ElementColor)).Length - 1;
            // One slot per ElementColor name minus one; with seven names there are six slots.
            allWeights = new int[colorTypeCount];
            for (int i = 0; i < colorTypeCount; i++)
            {
                allWeights[i] = 0;
            }

            if (jo.ContainsKey("colorWeight"))
            {
                List<QuabeRex.Utils.MTJSONObject> json = jo["colorWeight"].list;
                int jsonCount = json.Count;

                // Entries past the slot count are dropped after an error is logged, while a
                // shorter list leaves the remaining slots at 0.
                for (int i = 0; i < jsonCount; i++)
                {
                    if (i >= allWeights.Length)
                    {
                        MTDebug.LogError("Overlow colorWeight config!");
                        break;
                    }
                    allWeights[i] = json[i].i;
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EditorGeneratorElementConfig()
        {
            this.type = GeneratorElementType.Jelly;
            this.weight = 1000;
            this.useCustom = false;

            int colorTypeCount = Enum.GetNames(typeof(ElementColor)).Length - 1;
            allWeights = new int[colorTypeCount];
            for (int i = 0; i < colorTypeCount; i++)
            {
                allWeights[i] = 0;
            }
        }

        /// <summary>
        /// 转换成level json数据
        /// </summary>
        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {
            //key 组装
            var dict = QuabeRex.Utils.MTJSONObject.CreateDict();
            dict.Add("type", (int)type);
            dict.Add("weight", weight);

            if (
                type == GeneratorElementType.Bomb_Horizontal
                || type == GeneratorElementType.Bomb_Vertical
                || type == GeneratorElementType.Bomb_Square
                || type == GeneratorElementType.Bomb_Color
                || type == GeneratorElementType.Bomb_Dye
                || type == GeneratorElementType.Bomb_Cross
            )
            {
                // Reverses the constructor's mapping, so 10002 gives subType 3. A second type
                // entry of 2 is added next to the first.
                int sunBombType = (int)type - 10000 + 1;
                dict.Add("type", 2);
                dict.Add("subType", sunBombType);
            }

            //useCustom
            dict.Add("useCustom", useCustom);

            //colorWegith
            if (useCustom)
            {
                //allWeights
                bool isAllZero = true;
                for (int i = 0; i < allWeights.Length; i++)
                {
                    if (allWeights[i] != 0)
                    {
                        isAllZero = false;
                        break;
                    }
                }

                // When every weight is 0, no colorWeight list is written and useCustom is added
                // again as false.
                if (isAllZero)
                {
                    dict.Add("useCustom", false);
                }
                else
                {
                    var ja = QuabeRex.Utils.MTJSONObject.CreateList();
                    for (int i = 0; i < allWeights.Length; i++)
                    {
                        ja.Add(allWeights[i]);
                    }
                    dict.Add("colorWeight", ja);
                }


            }

            return dict;
        }
    }
}
