/*
 * Holds a generator's id, loop settings, gift flag and the weighted list of element entries it can
 * produce, and converts them to and from level JSON. Init must run before AddNode or DeleteNode,
 * since it creates the cells list. Parse always resets through Init(true) before reading, so
 * nothing from an earlier config survives.
 */
using System.Collections.Generic;

namespace EditorTool
{
    public class EditorGeneratorConfig
    {
        public int generatorId = -1;
        public int loopRound;
        public int loopStart;
        public bool isGift;
        // 可以随机生成的所有种类，但随机算法会调整具体的随机出来的东西
        public List<EditorGeneratorElementConfig> cells;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EditorGeneratorConfig()
        {

        }

        /// <summary>
        /// Without reset, a config whose cells list exists is left as is; with reset, every field
        /// returns to its default.
        /// </summary>
        public void Init(bool reset = false)
        {
            if (reset)
            {
                this.cells = null;
            }

            if (this.cells == null)
            {
                this.generatorId = -1;
                this.cells = new List<EditorGeneratorElementConfig>();
                loopRound = 0;
                loopStart = 0;
                isGift = false;
            }
        }

        public void AddNode()
        {
            var cell = new EditorGeneratorElementConfig();
            this.cells.Add(cell);
        }

        /// <summary>
        /// List.RemoveAt throws ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        public void DeleteNode(int index)
        {
            this.cells.RemoveAt(index);
        }

        /// <summary> 
        /// 必须重置后再进行解析
        /// </summary>
        /// <param name="json"></param>
        public void Parse(Dictionary<string, QuabeRex.Utils.MTJSONObject> json)
        {
            Init(true);

            // Without an id key, generatorId stays -1 from the reset.
            if (json.ContainsKey("id"))
            {
                this.generatorId = (int)json["id"].i;
            }


            //cells
            if (json.ContainsKey("elements"))
            {
                // Each element dictionary is parsed by EditorGeneratorElementConfig, which
                // requires a type key.
                List<QuabeRex.Utils.MTJSONObject> elements = json["elements"].list;
                foreach (QuabeRex.Utils.MTJSONObject item in elements)
                {
                    Dictionary<string, QuabeRex.Utils.MTJSONObject> jo = item.dict;
                    var element = new EditorGeneratorElementConfig(jo);
                    cells.Add(element);
                }
            }

            if (json.ContainsKey("loopRound"))
                this.loopRound = json["loopRound"].i;
            else
                this.loopRound = 0;

            if (json.ContainsKey("loopStart"))
                this.loopStart = json["loopStart"].i;
            else
                this.loopStart = 0;

            if (json.ContainsKey("isGift"))
                this.isGift = (bool)json["isGift"].b;
            else
                this.isGift = false;
        }

        //生成level 数据结构
        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {

            var dict = QuabeRex.Utils.MTJSONObject.CreateDict();
            dict.Add("id", this.generatorId);
            //cells
            var ja = QuabeRex.Utils.MTJSONObject.CreateList();
            dict.Add("elements", ja);
            // elements is always written, as an empty list when there are no cells.
            if (this.cells != null)
            {
                for (int i = 0; i < this.cells.Count; i++)
                {
                    var ele = this.cells[i];
                    ja.Add(ele.GetJsonData());
                }
            }

            // loopStart is written only with a positive loopRound, and both read back as 0
            // otherwise. isGift appears only when true.
            if (loopRound > 0)
            {
                dict.Add("loopRound", loopRound);
                dict.Add("loopStart", loopStart);
            }
            if (isGift)
            {
                dict.Add("isGift", isGift);
            }

            return dict;
        }
    }
}
