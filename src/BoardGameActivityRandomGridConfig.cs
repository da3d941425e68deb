/*
 * One weighted outcome of the random cell: extra moves, a cutscene number, a skin name and an
 * optional award. Missing move and cutscene read as -1, a missing skin as empty, and a missing
 * award as null.
 */
using UnityEngine;

public class BoardGameActivityRandomGridConfig
{  
	public BoardGameActivityRandomGridConfig(QuabeRex.Utils.MTJSONObject json)
    {
        AddMove = json.GetInt("move", -1);
        Cutscene = json.GetInt("cutscene", -1);
        Skin = json.GetString("skin", string.Empty);
        if (json.Get("award") == null)
        {
            Award = null;
        }
        else
        {
            Award = new SystemAwardItem(json.Get("award"));
        }
    }

    public int AddMove { get; private set; }

    public int Cutscene { get; private set; }

    public SystemAwardItem Award { get; private set; }
    
    public string Skin { get; private set; }

    /// <summary>
    /// Writes the keys the constructor reads, so the JSON rebuilds an equal config; a null Award is
    /// left out and reads back as null.
    /// </summary>
    public QuabeRex.Utils.MTJSONObject SerializeToJson()
    {
        var json = QuabeRex.Utils.MTJSONObject.CreateDict();
        json.Set("move", AddMove, true);
        json.Set("cutscene", Cutscene, true);
        json.Set("skin", Skin, true);
        if (Award != null)
        {
            json.Set("award", Award.SerializeToJson(), true);
        }
        return json;
    }

    public override string ToString()
    {
        return string.Format("move = {0}, cutscene = {1}, skin = {2}, award = {3}", AddMove, Cutscene, Skin, Award);
    }
}
