using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// A curtain over a 3x3 block of cells; "isOpen" says whether it starts open.
/// </summary>
public class CurtainConfig
{
    public bool isOpen;

    public CurtainConfig()
    {
        isOpen = false;
    }

    public CurtainConfig(Dictionary<string, MTJSONObject> json)
    {
        isOpen = json.ContainsKey("isOpen") && json["isOpen"].b;
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject jo = MTJSONObject.CreateDict();
        jo.Add("isOpen", isOpen);
        return jo;
    }
}
