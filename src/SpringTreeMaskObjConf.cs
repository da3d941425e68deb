/*
 * Loads, for each map type, the object names listed in the MaskObjs column of the spring tree mask
 * table. Init builds one item per row, and GetMaskObjs returns the array of the first row whose
 * map type matches.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

[System.Serializable]
public class SpringTreeMaskObjConfItem
{
    public MapType      mapType;
    public string[]       MaskObjs ;

    public string cutscenePath;

    /// <summary>
    /// MaskObjs accepts either a JSON list or a single value. A list becomes an array of its string
    /// values, and anything else becomes a one-element array: ["a","b"] gives two entries, while
    /// "a" alone gives one. When Get returns null, MaskObjs stays null.
    /// </summary>
    public SpringTreeMaskObjConfItem (MTJSONObject jsonData)
    {
        mapType = (MapType)System.Enum.Parse(typeof(MapType), jsonData.GetString("MapType", string.Empty));

        var abjson = jsonData.Get("MaskObjs");

        if(abjson != null)
        {

        
            if(abjson.isList)
            {
                MaskObjs = new string[abjson.count];
                for(int i = 0; i < abjson.count; i++)
                    MaskObjs[i] = abjson[i].s;
            }
            else
            {
                MaskObjs = new string[1];
                MaskObjs[0] = abjson.s;
            }
        }
    }
}

public class SpringTreeMaskObjConf
{
    private static SpringTreeMaskObjConf _instance;
    public static SpringTreeMaskObjConf Instance { get { if (_instance == null) _instance = new SpringTreeMaskObjConf(); return _instance; } }


    public List<SpringTreeMaskObjConfItem> maskObjsConfItems = new List<SpringTreeMaskObjConfItem>();

    /// <summary>
    /// Appends rows to maskObjsConfItems without clearing it. An empty or missing table is only
    /// logged.
    /// </summary>
    public void Init ()
    {
        string fileName = SpringSaleActivityConfigEnumsFileEnum.SpringTreeMaskObjConf.ToString();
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
                    SpringTreeMaskObjConfItem item = new SpringTreeMaskObjConfItem(itemData);
                    maskObjsConfItems.Add(item);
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
    /// Returns null both when no row has this map type and when the matching row has no MaskObjs,
    /// so callers must check for null.
    /// </summary>
    public string[] GetMaskObjs(MapType mapType)
    {
        for (int i = 0; i < maskObjsConfItems.Count; i++)
        {
            if (maskObjsConfItems[i].mapType == mapType)
            {
                return maskObjsConfItems[i].MaskObjs;
            }
        }
        return null;
    }
}
