/*
 * Holds an obstacle's type and hit points, defaulting to a one-hp Pretzel, and saves both as
 * integers in JSON.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using QuabeRex.Utils;

namespace EditorTool
{
    public class EditorObstacleConfig : MonoBehaviour
    {
        public ObstacleType type;
        public int hp;

        public void Init()
        {
            type = ObstacleType.Pretzel;
            hp = 1;
        }
        public void Init(ObstacleType type, int hp)
        {
            this.type = type;
            this.hp = hp;
        }
        public void Init(Dictionary<string, MTJSONObject> json)
        {
            // Both keys are required; the dictionary indexer throws KeyNotFoundException if either
            // one is missing.
            type = (ObstacleType)json["type"].i;
            hp = json["hp"].i;
        }

        public string GetResource()
        {
            // The resource name is the enum member name, so obstacle resources must be named after
            // ObstacleType members.
            string resource = type.ToString();

            return resource;
        }

        public MTJSONObject GetJsonData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            json.Add("type", (int)type);
            json.Add("hp", hp);

            return json;
        }
    }
}
