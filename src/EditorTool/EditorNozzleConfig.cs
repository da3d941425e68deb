/*
 * Stores a nozzle's side and facing as Direction values, reads and writes them as JSON integers,
 * and draws every nozzle from the same resource.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using QuabeRex.Utils;

namespace EditorTool
{
    public class EditorNozzleConfig : MonoBehaviour
    {
        public Direction position;
        public Direction direction;

        public void Init()
        {
            position = Direction.None;
            direction = Direction.None;
        }
        public void Init(Dictionary<string, MTJSONObject> json)
        {
            // A null dictionary or a missing key falls back to Direction.None, so partial data
            // still loads.
            if (json != null && json.ContainsKey("position"))
            {
                position = (Direction)json["position"].i;
            }
            else
            {
                position = Direction.None;
            }

            if (json != null && json.ContainsKey("direction"))
            {
                direction = (Direction)json["direction"].i;
            }
            else
            {
                direction = Direction.None;
            }
        }

        public string GetResource()
        {
            string resource = "OutBubbleNozzle";

            return resource;
        }

        public MTJSONObject GetJsonData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            // Both values are written even when they are None, so a saved nozzle reloads
            // unchanged.
            json.Add("position", (int)position);
            json.Add("direction", (int)direction);

            return json;
        }
    }
}
