/*
 * Holds the shared settings of the Christmas login activity: one duration value and the names of
 * the cutscenes that play at the start and end for the house, the island and the locked island.
 * Init reads them from the ChristmasActivityCommonConf table through GameConfig into fields on the
 * lazily created Current instance.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class ChristmasLoginCommonConfig
{
    public int OverCutsceneDurationTime;
    public string cutsceneBeginHouse;
    public string cutsceneBeginIsland;
    public string cutsceneBeginIslandLock;
    public string cutsceneEndHouseUnlockAll;
    public string cutsceneEndHouseNoUnlockAll;
    public string cutsceneEndIslandUnlockAll;
    public string cutsceneEndIslandNoUnlockAll;
    public string cutsceneEndLockIslandUnlockAll;
    public string cutsceneEndLockIslandNoUnlockAll;
    #region 单例

    private static ChristmasLoginCommonConfig _instance = null;

    public static ChristmasLoginCommonConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChristmasLoginCommonConfig();
            }
            return _instance;
        }
    }
    #endregion
    public void Init()
    {
        string confName = ChristmasActivityConfigEnumsFileEnum.ChristmasActivityCommonConf.ToString();
        Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(confName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("Christmas CommonConfig::Init: Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumer1 = dict.GetEnumerator();
            enumer1.MoveNext();
            Dictionary<string, MTJSONObject> p_dict = enumer1.Current.Value.dict;
            enumer1 = p_dict.GetEnumerator();
            // Every inner entry overwrites all the fields, so with several entries the last one
            // enumerated wins. With no entries, the fields keep their earlier values. Missing keys
            // give 0 or an empty string.
            while (enumer1.MoveNext())
            {
                // The duration comes from the key value.
                this.OverCutsceneDurationTime = enumer1.Current.Value.GetInt("value", 0);
                this.cutsceneBeginHouse = enumer1.Current.Value.GetString("cutsceneBeginHouse", string.Empty);
                this.cutsceneBeginIsland = enumer1.Current.Value.GetString("cutsceneBeginIsland", string.Empty);
                this.cutsceneBeginIslandLock = enumer1.Current.Value.GetString("cutsceneBeginIslandLock", string.Empty);
                this.cutsceneEndHouseUnlockAll = enumer1.Current.Value.GetString("cutsceneEndHouseUnlockAll", string.Empty);
                this.cutsceneEndHouseNoUnlockAll = enumer1.Current.Value.GetString("cutsceneEndHouseNoUnlockAll", string.Empty);
                this.cutsceneEndIslandUnlockAll = enumer1.Current.Value.GetString("cutsceneEndIslandUnlockAll", string.Empty);
                this.cutsceneEndIslandNoUnlockAll = enumer1.Current.Value.GetString("cutsceneEndIslandNoUnlockAll", string.Empty);
                this.cutsceneEndLockIslandUnlockAll = enumer1.Current.Value.GetString("cutsceneEndLockIslandUnlockAll", string.Empty);
                this.cutsceneEndLockIslandNoUnlockAll = enumer1.Current.Value.GetString("cutsceneEndLockIslandNoUnlockAll", string.Empty);
            }
        }
        else
        {
            MTDebug.LogError("Christmas CommonConfig::Init: Config is null.");
        }
    }
}
