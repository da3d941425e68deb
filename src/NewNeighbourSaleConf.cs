/*
 * Reads the new neighbour sale settings, an opening level and a duration, from the first row of
 * its GameConfig table into public fields on a lazily created shared instance. Both fields stay 0
 * until Init succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class NewNeighbourSaleConf
{
    private static NewNeighbourSaleConf _instance;

    public int openNeedLevel;

    public int duration;

    public NewNeighbourSaleConf()
    {

    }

    public static NewNeighbourSaleConf Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NewNeighbourSaleConf();
            }
            return _instance;
        }
    }

    public void Init()
    {
        string configName = NewNeighbourSaleActivityConfigEnumsFileEnum.NewNeighbourSaleConf.ToString();
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(configName);
        Dictionary<string, MTJSONObject> dict = config.dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(string.Format("[NewNeighbourSaleConf] Init: Config {0} should has only one object", configName));
            }
            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> dict2 = enumerator.Current.Value.dict;
            if (dict2.Count > 0)
            {
                enumerator = dict2.GetEnumerator();
                // Only the first row is read, and any further rows are ignored.
                enumerator.MoveNext();

                var valueItem = enumerator.Current.Value;
                // A missing column gives 0.
                openNeedLevel = valueItem.GetInt("openNeedLevel", 0);
                duration = valueItem.GetInt("duration", 0);
            }
            else
            {
                MTDebug.LogError(string.Format("[NewNeighbourSaleConf] {0}表格为空", configName));
            }
        }
        else
        {
            // A null config logs the same message as an empty table.
            MTDebug.LogError(string.Format("[NewNeighbourSaleConf] {0}表格为空", configName));
        }
    }
}
