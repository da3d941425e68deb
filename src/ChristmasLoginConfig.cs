/*
 * Loads the per-day entries of the Christmas login activity into a list. Init reads the
 * ChristmasActivity table from GameConfig and turns each entry into a ChristmasLoginItem holding
 * the day, the mansion and island skin names, and three cutscene names. The constructor is
 * private, so the object is reached only through Instance.
 */
using System.Collections.Generic;
using System;

[Serializable]
public struct ChristmasLoginItem
{
    public int day;
    public List<string> skinMansion;
    public List<string> skinIsland;
    public string houseCutscene;
    public string islandUnlockCutscene;
    public string islandLockCutscene;
    public ChristmasLoginItem(int dayValue, List<string> skinMansionValue, List<string> skinIslandValue
        , string houseCutsceneValue, string islandUnlockCutsceneValue, string islandLockCutsceneValue)
    {
        day = dayValue;
        skinMansion = skinMansionValue;
        skinIsland = skinIslandValue;
        houseCutscene = houseCutsceneValue;
        islandUnlockCutscene = islandUnlockCutsceneValue;
        islandLockCutscene = islandLockCutsceneValue;
    }
}

public class ChristmasLoginConfig
{
    #region 单例
    private static ChristmasLoginConfig _instance = null;

    public static ChristmasLoginConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChristmasLoginConfig();
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Items follow the config's enumeration order and are not sorted by day. Init clears the list
    /// first, so reloading does not duplicate entries.
    /// </summary>
    public List<ChristmasLoginItem> configItems = new List<ChristmasLoginItem>();

    private ChristmasLoginConfig()
    {

    }


    public void Init()
    {
        configItems.Clear();

        string confName = ChristmasActivityConfigEnumsFileEnum.ChristmasActivity.ToString();
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(confName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("ChristmasLoginConfig Init: Config should has only one object");
            }
            Dictionary<string, QuabeRex.Utils.MTJSONObject>.Enumerator enumer1 = dict.GetEnumerator();
            enumer1.MoveNext();
            Dictionary<string, QuabeRex.Utils.MTJSONObject> levelDict = enumer1.Current.Value.dict;
            if (levelDict.Count > 0)
            {
                enumer1 = levelDict.GetEnumerator();
                while (enumer1.MoveNext())
                {
                    // Each entry must contain Day, SkinMansion, SkinIsland, MCut, ICut and IMist,
                    // because the indexer throws if any is missing.
                    Dictionary<string, QuabeRex.Utils.MTJSONObject> dictValue = enumer1.Current.Value.dict;

                    int dayValue = dictValue["Day"].i;


                    List<string> skinMansionValue = new List<string>();
                    // A skin field may be a single value or a list; both become a list. A single
                    // string gives a one-item list, and a list is copied item by item in order.
                    if (dictValue["SkinMansion"].isList)
                    {
                        List<QuabeRex.Utils.MTJSONObject> list = dictValue["SkinMansion"].list;
                        for (int i = 0; i < list.Count; i++)
                        {
                            skinMansionValue.Add(list[i].s);
                        }
                    }
                    else
                    {
                        skinMansionValue.Add(dictValue["SkinMansion"].s);
                    }

                    List<string> skinIslandValue = new List<string>();
                    if (dictValue["SkinIsland"].isList)
                    {
                        List<QuabeRex.Utils.MTJSONObject> list = dictValue["SkinIsland"].list;
                        for (int i = 0; i < list.Count; i++)
                        {
                            skinIslandValue.Add(list[i].s);
                        }
                    }
                    else
                    {
                        skinIslandValue.Add(dictValue["SkinIsland"].s);
                    }

                    // MCut, ICut and IMist feed houseCutscene, islandUnlockCutscene and
                    // islandLockCutscene respectively.
                    string houseCutscene = dictValue["MCut"].s;
                    string islandUnlockCutscene = dictValue["ICut"].s;
                    string islandLockCutscene = dictValue["IMist"].s;
                    ChristmasLoginItem item = new ChristmasLoginItem(dayValue, skinMansionValue,
                        skinIslandValue, houseCutscene, islandUnlockCutscene, islandLockCutscene);

                    configItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError("ChristmasLoginConfig Init: Config has no items");
            }
        }
        else
        {
            MTDebug.LogError("ChristmasLoginConfig Init: Config is null");
        }
    }


}
