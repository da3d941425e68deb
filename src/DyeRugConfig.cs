/*
 * Stores a dye rug's ElementColor, which is None by default, and reads or writes it as the integer
 * under the JSON key "color".
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class DyeRugConfig {
    public ElementColor color;
    public DyeRugConfig() {
        color = ElementColor.None;
    }

    public DyeRugConfig(Dictionary<string, MTJSONObject> json) {
        color = (ElementColor)json["color"].i;
    }

    public DyeRugConfig(int colorIndex)
    {
        color = (ElementColor)colorIndex;
    }

    public MTJSONObject GetJsonData() {
        MTJSONObject md = MTJSONObject.CreateDict();
        md.Add("color", (int) color);
        return md;
    }
}
