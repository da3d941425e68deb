/*
 * Reads the piggy-bank activity's two target counts from its static config table into a lazily
 * created singleton. Init only delegates to InitStaticConfig. That method resets staticItem first,
 * so a failed or empty load leaves both counts at 0.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

// 存钱罐活动静态配置
[System.Serializable]
public struct SaveMoneyStaticItem
{
	/// <summary>
	/// firstTargetCount and secondTargetCount are filled from the same-named keys of a table row.
	/// </summary>
	public int firstTargetCount;
	public int secondTargetCount;

	public SaveMoneyStaticItem(int firstValue, int secondValue)
	{
		firstTargetCount = firstValue;
		secondTargetCount = secondValue;
	}
}

public class SaveMoneyConfig
{
	public SaveMoneyStaticItem staticItem = new SaveMoneyStaticItem();

	public SaveMoneyConfig() { }

	private static SaveMoneyConfig _instance = null;
	public static SaveMoneyConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaveMoneyConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
    	InitStaticConfig();
    }

    private void InitStaticConfig()
    {
    	// staticItem is reset before any checks, so an earlier load never survives a failed
    	// reload.
    	staticItem = new SaveMoneyStaticItem();
    	string staticConfName = SaveMoneyActivityConfigEnumsFileEnum.SaveMoneyStaticConf.ToString();
    	Dictionary<string, MTJSONObject> configs = Singleton<GameConfig>.Instance.GetConfig(staticConfName).dict;
    	if (configs == null)
    	{
    		MTDebug.LogError(staticConfName + "::Init: Config is null");
    		return;
    	}

    	if (configs.Count != 1)
    	{
    		MTDebug.LogError(staticConfName + "::Init: Config should has only one object.");
    	}

    	Dictionary<string, MTJSONObject>.Enumerator enumer = configs.GetEnumerator();
    	// An empty top-level dictionary ends the load here, leaving both counts at 0.
    	if (!enumer.MoveNext())
    	{
    		return;
    	}
    	Dictionary<string, MTJSONObject> dicData = enumer.Current.Value.dict;

        if (dicData.Count > 0)
        {
            enumer = dicData.GetEnumerator();
            // Each row overwrites staticItem, so only the row the enumerator yields last takes
            // effect. For example, with rows giving (10, 20) and then (15, 30), the result is (15,
            // 30).
            while (enumer.MoveNext())
            {
                Dictionary<string, MTJSONObject> dicStaticItem = enumer.Current.Value.dict;
                int firstTargetCountValue = dicStaticItem["firstTargetCount"].i;
                int secondTargetCountValue = dicStaticItem["secondTargetCount"].i;
                staticItem = new SaveMoneyStaticItem(firstTargetCountValue, secondTargetCountValue);
            }
        }
        else
        {
            MTDebug.LogError(staticConfName + "::Init: Config has no items.");
        }
    }
}
