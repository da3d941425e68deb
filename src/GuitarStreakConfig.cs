/*
 * Loads the guitar streak static settings, the house begin and end cutscene paths, from the config
 * named by GuitarStreakStaticConf in GameConfig. Instance creates the single GuitarStreakConfig
 * lazily, and staticItem holds only an empty struct until Init has run.
 */
using System.Collections.Generic;
using PDFFileEnum = GuitarStreakActivityConfigEnumsFileEnum;
using QuabeRex;
using QuabeRex.Utils;

[System.Serializable]
public struct GuitarStreakStaticItem
{
    public string beginCutscene_House;
    public string endCutscene_House;
    
    public GuitarStreakStaticItem(string beginCtHouseValue, string endCtHouseValue)
    {
        this.beginCutscene_House = beginCtHouseValue; this.endCutscene_House = endCtHouseValue;
    }
}

public class GuitarStreakConfig
{
    private static GuitarStreakConfig _instance = null;
    
    public GuitarStreakStaticItem staticItem = new GuitarStreakStaticItem();
    
    public GuitarStreakConfig()
    {
    }
    
    public static GuitarStreakConfig Instance
    {
        get
        {
            if(_instance == null)
                _instance = new GuitarStreakConfig();
            
            return _instance;
        }
    }
    
    public void Init()
    {
        InitStaticConfig();
    }
    
    /// <summary>
    /// staticItem is reset first, so a failed or empty load leaves both paths null rather than
    /// values from an earlier Init.
    /// </summary>
    void InitStaticConfig()
    {
        staticItem = new GuitarStreakStaticItem();
        
        string conName = PDFFileEnum.GuitarStreakStaticConf.ToString();
        Dictionary<string, MTJSONObject> confJson = Singleton<GameConfig>.Instance.GetConfig(conName).dict;
        if (confJson != null)
        {
            // More than one top-level object is only logged, and the first one enumerated is used.
            if(confJson.Count != 1)
                MTDebug.LogError(conName + "::Init: Config should has only one object.");
            var it1 = confJson.GetEnumerator();
            it1.MoveNext();
            
            Dictionary<string, MTJSONObject> confItems = it1.Current.Value.dict;
            if(confItems.Count>0)
            {
                it1 = confItems.GetEnumerator();
                // Every item is read and each replaces staticItem, so with several items the last
                // enumerated wins; each item must have both path keys.
                while (it1.MoveNext())
                {
                    var confItem = it1.Current.Value.dict;
                    string brungCut = confItem["beginCutscenePath_House"].s;
                    string erungCut = confItem["endCutscenePath_House"].s;
                    staticItem = new GuitarStreakStaticItem(brungCut, erungCut);
                }
            }
            else
                MTDebug.LogError(conName + "::Init: Config has no items.");
        }
        else
        {
            MTDebug.LogError(conName + "::Init: Config is null");
        }
	}
}
