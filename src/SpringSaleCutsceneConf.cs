/*
 * Loads the spring sale cutscene table into SpringSaleCutsceneConfItem rows and answers which
 * start cutscene belongs to a map type. Init walks the rows of the single top-level object and
 * builds one item per row, and GetStartCutsceneName scans those items in load order.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One row of the table: the map type, parsed by name from the MapType column, and the name of the
/// start cutscene.
/// </summary>
[System.Serializable]
public class SpringSaleCutsceneConfItem    
{
    public MapType                  mapType;
    public string                   startCutsceneName;

    public SpringSaleCutsceneConfItem (MTJSONObject jsonData)
    {
        // Enum.Parse throws ArgumentException for an empty or unknown name, so every row needs a
        // MapType value that names a MapType member.
        mapType = (MapType)System.Enum.Parse(typeof(MapType), jsonData.GetString("MapType", string.Empty));
        startCutsceneName = jsonData.GetString("StartCutsceneName", string.Empty);
    }
}

public class SpringSaleCutsceneConf
{
    private static SpringSaleCutsceneConf _instance;
    public static SpringSaleCutsceneConf Instance   { get { if (_instance == null) _instance = new SpringSaleCutsceneConf(); return _instance; } }


    public List<SpringSaleCutsceneConfItem> confItems = new List<SpringSaleCutsceneConfItem>();

    /// <summary>
    /// Appends rows without clearing confItems, so each extra call adds the table again. An empty
    /// table and a missing one log the same message.
    /// </summary>
    public void Init ()
    {
        string fileName = SpringSaleActivityConfigEnumsFileEnum.SpringSaleCutsceneConf.ToString();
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
                    SpringSaleCutsceneConfItem item = new SpringSaleCutsceneConfItem(itemData);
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
    /// The first row with this map type wins. Returns null when no row matches, and the row's
    /// stored name otherwise, which may be empty if its StartCutsceneName column was absent.
    /// </summary>
    public string GetStartCutsceneName (MapType mapType)
    {
        for (int i = 0; i < confItems.Count; i++)
        {
            if (confItems[i].mapType == mapType)
            {
                return confItems[i].startCutsceneName;
            }
        }
        return null;
    }
}
