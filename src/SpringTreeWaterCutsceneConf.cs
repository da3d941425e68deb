/*
 * Loads the spring tree watering cutscene table: each row gives a map type, a cutscene length and
 * the cutscene's path. Init builds the items from the table's rows, and GetTreeWaterConfItem
 * returns the first row that matches both the map type and the exact length.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

[System.Serializable]
public class SpringTreeWaterCutsceneConfItem
{
    public MapType      mapType;
    public int          CutsceneLength ;
    public string       cutscenePath;


    /// <summary>
    /// MapType must parse as a MapType member. CutsceneLength is read with a default of 0 and the
    /// path with an empty string when their columns are absent.
    /// </summary>
    public SpringTreeWaterCutsceneConfItem (MTJSONObject jsonData)
    {
        mapType = (MapType)System.Enum.Parse(typeof(MapType), jsonData.GetString("MapType", string.Empty));
        CutsceneLength = jsonData.GetInt("CutsceneLength", 0);
        cutscenePath = jsonData.GetString("CutscenePath", string.Empty);
    }
}

public class SpringTreeWaterCutsceneConf
{
    private static SpringTreeWaterCutsceneConf _instance;
    public static SpringTreeWaterCutsceneConf Instance { get { if (_instance == null) _instance = new SpringTreeWaterCutsceneConf (); return _instance; } }


    public List<SpringTreeWaterCutsceneConfItem> cutsceneConfItems = new List<SpringTreeWaterCutsceneConfItem>();

    /// <summary>
    /// Reads the table named by SpringWaterCutscene and appends each row to cutsceneConfItems
    /// without clearing it.
    /// </summary>
    public void Init ()
    {
        string fileName = SpringSaleActivityConfigEnumsFileEnum.SpringWaterCutscene.ToString();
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
                    SpringTreeWaterCutsceneConfItem item = new SpringTreeWaterCutsceneConfItem(itemData);
                    cutsceneConfItems.Add(item);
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
    /// The length must match exactly, with no fallback to the nearest value; when nothing matches
    /// it returns null.
    /// </summary>
    public SpringTreeWaterCutsceneConfItem GetTreeWaterConfItem(MapType mapType , int cutsceneLength)
    {
        for (int i = 0; i < cutsceneConfItems.Count; i++)
        {
            if (cutsceneConfItems[i].mapType == mapType && cutsceneConfItems[i].CutsceneLength == cutsceneLength)
            {
                return cutsceneConfItems[i];
            }
        }
        return null;
    }


}
