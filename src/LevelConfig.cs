using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// A level as the "levels" config lists it:
/// {"id": 12, "moves": 25, "starScores": [1000, 3000, 5000], "targets": [TargetConfig …],
///  "startProps": ["Stripe", "Square", "ColorBomb"], "props": ["Spoon", …], "diff": "…",
///  "isShowDirection": false, "keepBombsToNextBoard": false, "seeds": [SeedConfig …]}.
/// The seeds (the boards) are usually left out of that list and read later from the config
/// "seeds_&lt;id&gt;" ({"seeds": [...]}) through SetSeeds; until then seeds is null.
/// </summary>
public class LevelConfig
{
    public int id;
    public int moves;
    public List<int> starScores = new List<int>();
    public List<TargetConfig> targets = new List<TargetConfig>();
    public List<StartPropType> startPropList = new List<StartPropType>();
    public List<PropsType> _propInLvList = new List<PropsType>();
    public bool isShowDirection;
    public bool keepBombsToNextBoard;
    public List<SeedConfig> seeds;

    private string _diffConf = string.Empty;

    public LevelConfig(Dictionary<string, MTJSONObject> json)
    {
        MTJSONObject jo = new MTJSONObject(json);
        id = jo.GetInt("id", 0);
        moves = jo.GetInt("moves", 0);
        isShowDirection = jo.GetBool("isShowDirection", false);
        keepBombsToNextBoard = jo.GetBool("keepBombsToNextBoard", false);
        _diffConf = jo.GetString("diff", string.Empty);

        if (json.ContainsKey("starScores"))
        {
            List<MTJSONObject> list = json["starScores"].list;
            for (int i = 0; i < list.Count; i++)
            {
                starScores.Add(list[i].i);
            }
        }
        if (json.ContainsKey("targets"))
        {
            List<MTJSONObject> list = json["targets"].list;
            for (int i = 0; i < list.Count; i++)
            {
                targets.Add(new TargetConfig(list[i]));
            }
        }
        if (json.ContainsKey("startProps"))
        {
            List<MTJSONObject> list = json["startProps"].list;
            for (int i = 0; i < list.Count; i++)
            {
                startPropList.Add((StartPropType)Enum.Parse(typeof(StartPropType), list[i].s));
            }
        }
        if (json.ContainsKey("props"))
        {
            List<MTJSONObject> list = json["props"].list;
            for (int i = 0; i < list.Count; i++)
            {
                _propInLvList.Add((PropsType)Enum.Parse(typeof(PropsType), list[i].s));
            }
        }
        if (json.ContainsKey("seeds"))
        {
            SetSeeds(json["seeds"].list);
        }
    }

    /// <summary>The difficulty setting that picks the seed for each attempt.</summary>
    public string DiffConf
    {
        get { return _diffConf; }
    }

    public void SetSeeds(List<MTJSONObject> list)
    {
        seeds = new List<SeedConfig>(list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            seeds.Add(new SeedConfig(list[i].dict));
        }
    }
}
