/*
 * Holds the local mail table as a string-keyed map of JSON rows, lazily created as one shared
 * instance. Init either reads the raw config file from the editor config path or takes the already
 * loaded GameConfig entry. In both cases it keeps only the inner dictionary of the first top-level
 * object. Init must be called before GetLocalMailData, because _data stays null until then.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine;

public class LocalMailsConfig
{
    private static LocalMailsConfig _instance;
    private Dictionary<string, MTJSONObject> _data;

    private LocalMailsConfig()
    {
    }

    /// <summary>
    /// 实例对象
    /// </summary>
    public static LocalMailsConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalMailsConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 邮件数据集
    /// </summary>
    public Dictionary<string, MTJSONObject> MailsData
    {
        get { return _data; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(bool loadFormConfFile = false)
    {
        // Clearing first means a reload that finds no config leaves an emptied previous set
        // instead of the old entries.
        if (_data != null)
        {
            _data.Clear();
        }

        string configName = LocalMailsEnumsFileEnum.localMails.ToString();

        Dictionary<string, MTJSONObject> dict = null;
        // This branch reads and deserializes the file directly rather than going through
        // GameConfig's loaded configs.
        if (loadFormConfFile)
        {
            string path = GameConfig.GetEditorConfigPath(configName);
            MTJSONObject configJsonObject = MTJSON.Deserialize(FileUtil.ReadAllText(path), true);
            dict = configJsonObject.dict;
        }
        else
        {
            MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(configName);
            dict = config.dict;
        }

        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("LocalMailsConfig::Init: Config should has only one object.");
            }
            // Only the first top-level entry is used. A count other than one is logged but does
            // not stop loading.
            using (Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator())
            {
                enumerator.MoveNext();
                _data = enumerator.Current.Value.dict;
            }
        }
        else
        {
            MTDebug.LogError("LocalMailsConfig::Init: Config is null.");
        }
    }

    /// <summary>
    /// 获取指定邮件配置信息
    /// </summary>
    /// <param name="mailId">邮件ID</param>
    /// <returns></returns>
    public MTJSONObject GetLocalMailData(string mailId)
    {
        if (_data.ContainsKey(mailId))
        {
            return _data[mailId];
        }
        return null;
    }
}
