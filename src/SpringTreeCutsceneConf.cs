/*
 * Loads the spring tree cutscene table. Each row pairs a map type with a tree type and carries
 * four cutscene paths: planting and collecting awards, each for the first time and for later
 * times. Init builds one item per row. The two getters scan for the first row matching both types
 * and use the isFirstTime flag to pick the first-time path or the later one.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.Serialization;

[System.Serializable]
public class SpringTreeCutsceneConfItem
{
    public MapType      mapType;
    public SpringTreeType TreeType;

    public string       firstTimePlantCutscenePath;
    public string       notFirstTimePlantCutscenePath;
    public string       firstTimeGetAwardCutscenePath;
    public string       notFirstTimeGetAwardCutscenePath;


    /// <summary>
    /// MapType and TreeType must both name members of their enums, or Enum.Parse throws and Init
    /// stops. The four path columns are read with string.Empty as their default.
    /// </summary>
    public SpringTreeCutsceneConfItem (MTJSONObject jsonData)
    {
        mapType = (MapType)System.Enum.Parse(typeof(MapType), jsonData.GetString("MapType", string.Empty));
        TreeType = (SpringTreeType)System.Enum.Parse(typeof(SpringTreeType), jsonData.GetString("TreeType", string.Empty));

        firstTimePlantCutscenePath = jsonData.GetString("FirstTimePlantCutscenePath", string.Empty);
        notFirstTimePlantCutscenePath = jsonData.GetString("NotFirstTimePlantCutscenePath", string.Empty);
        firstTimeGetAwardCutscenePath = jsonData.GetString("FirstTimeGetAwardCutscenePath", string.Empty);
        notFirstTimeGetAwardCutscenePath = jsonData.GetString("NotFirstTimeGetAwardCutscenePath", string.Empty);
    }
}

public class SpringTreeCutsceneConf
{
    private static SpringTreeCutsceneConf _instance;
    public static SpringTreeCutsceneConf Instance { get { if (_instance == null) _instance = new SpringTreeCutsceneConf(); return _instance; } }


    /// <summary>
    /// FormerlySerializedAs lets Unity load data serialized under the name _confItems into this
    /// field.
    /// </summary>
    [FormerlySerializedAs("_confItems")]
    public List<SpringTreeCutsceneConfItem> confItems = new List<SpringTreeCutsceneConfItem>();

    /// <summary>
    /// Like the other spring loaders, it appends to confItems without clearing it, so each call
    /// adds the rows again.
    /// </summary>
    public void Init ()
    {
        string fileName = SpringSaleActivityConfigEnumsFileEnum.SpringTreeCutsceneConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        if (configRows != null)
        {
            if (configRows.Count != 1)
            {
                MTDebug.LogError(string.Format("[SpringSale] Init: Config {0} should has only one object", fileName));
            }

            var enumerator1 = configRows.GetEnumerator();
            enumerator1.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator1.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator1 = items.GetEnumerator();
                while (enumerator1.MoveNext())
                {
                    MTJSONObject itemData = enumerator1.Current.Value;
                    SpringTreeCutsceneConfItem item = new SpringTreeCutsceneConfItem(itemData);
                    confItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(string.Format("[SpringSale] {0}表格为空", fileName));
            }
        }
        else
        {
            MTDebug.LogError(string.Format("[SpringSale] {0}表格为空", fileName));
        }
    }
    
    /// <summary>
    /// Returns null when no row has this pair of map type and tree type. On a match it returns the
    /// first-time or later plant path, which may be empty if that column was absent.
    /// </summary>
    public string GetPlantTreeCutscenePath (MapType mapType, bool isFirstTime, SpringTreeType treeType)
    {
        for (int i = 0; i < confItems.Count; i++)
        {
            if (confItems[i].mapType == mapType && confItems[i].TreeType == treeType)
            {
                return isFirstTime ?confItems[i].firstTimePlantCutscenePath : confItems[i].notFirstTimePlantCutscenePath;
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetPlantTreeCutscenePath, but it chooses between the two award-collection
    /// paths.
    /// </summary>
    public string GetGetAwardCutscenePath(MapType mapType, bool isFirstTime, SpringTreeType treeType)
    {
        for (int i = 0; i < confItems.Count; i++)
        {
            if (confItems[i].mapType == mapType && confItems[i].TreeType == treeType)
            {
                return isFirstTime ? confItems[i].firstTimeGetAwardCutscenePath : confItems[i].notFirstTimeGetAwardCutscenePath;
            }
        }
        return null;
    }
}
