/*
 * Stores a conveyor cell's in and out directions plus its teleport entry and exit indices, and
 * moves them to and from the level's conveyor JSON under the same four keys. GetResource returns
 * one fixed prefab name whatever the settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EditorTool
{
    // 传送带编辑
    public class EditorConveyorConfig : MonoBehaviour
    {
        /// <summary>
        /// 出口
        /// </summary>
        public GeneratorDirection outDirection;//出兵方向
        public GeneratorDirection inDirection;//入兵方向
        public int teleInId; //传送门 传送入口 索引号
        public int teleOutId;//传送门 传送出口 索引号

        public void Init()
        {
            outDirection = GeneratorDirection.None;
            inDirection = GeneratorDirection.None;
            teleInId = 0;
            teleOutId = 0;
        }

        /// <summary>
        /// All four keys are required; a missing one throws KeyNotFoundException.
        /// </summary>
        public void Init(Dictionary<string, QuabeRex.Utils.MTJSONObject> json)
        {
            outDirection = (GeneratorDirection)json["outDirection"].i;
            inDirection = (GeneratorDirection)json["inDirection"].i;
            teleInId = (int)json["teleInId"].i;
            teleOutId = (int)json["teleOutId"].i;
        }


        /// <summary>
        /// The cell view loads this name from the Others prefab folder for every conveyor.
        /// </summary>
        public string GetResource()
        {
            return "ConveyorInEditor";
        }


        /// <summary>
        /// 转换成level json数据
        /// </summary>
        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {
            //"conveyor":{"inDirection":2,"outDirection":2,"teleInId":0,"teleOutId":0}},
            var dict = QuabeRex.Utils.MTJSONObject.CreateDict();
            dict.Add("outDirection", (int)outDirection);
            dict.Add("inDirection", (int)inDirection);
            dict.Add("teleInId", teleInId);
            dict.Add("teleOutId", teleOutId);

            return dict;
        }
    }
}
