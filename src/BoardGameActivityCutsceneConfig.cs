/*
 * One cutscene row for GetCutscene: the key is the cutscene name, and the other fields default to
 * 0 or empty. The map goes through Enum.Parse, which throws on an empty or unknown MapType name.
 */
using UnityEngine;

public class BoardGameActivityCutsceneConfig
{
	public BoardGameActivityCutsceneConfig(string cutscene, QuabeRex.Utils.MTJSONObject json)
    {
        Cutscene = cutscene;
        Type = json.GetInt("type", 0);
        Order = json.GetInt("order", 0);
        Map = (MapType)System.Enum.Parse(typeof(MapType), json.GetString("map", string.Empty));
        Task = json.GetString("task", string.Empty);
    }

    public string Cutscene { get; private set; }

    public int Type { get; private set; }

    public MapType Map { get; private set; }

    public string Task { get; private set; }

    public int Order { get; private set; }
}
