/*
 * Holds feedback settings as one lazily created instance: a set of task keys that block feedback
 * while any of them is in the Build status, and four tables that map a count or a cutscene key to
 * candidate cutscene ids. Init clears everything, reloads each table from either an editor config
 * file or the scene config, and subscribes to user task changes. CanPlayFeedback checks the limit
 * set against the current user. The Get methods pick one id at random from the matching table,
 * falling back to the entry under 0 for count-keyed tables.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using QuabeRex.Utils;
using QuabeRex;
public class FeedbackConfig
{
    private static FeedbackConfig _instance;
    private bool _canPlayFeedback;
    /// <summary>
    /// Task keys read from the TaskBuild entry of the FeedbackLimit config; being a set, a repeated
    /// key is stored once.
    /// </summary>
    public HashSet<string> buildTaskLimit = new HashSet<string>();

    /// <summary>
    /// Keyed by how many times the map has been entered; the entry under 0 serves as the default
    /// for any count with no entry of its own.
    /// </summary>
    public Dictionary<ulong, List<string>> enterMapCutsceneIds = new Dictionary<ulong, List<string>>();
    /// <summary>
    /// The win and fail tables are keyed by the game result count, with the same fallback to key 0.
    /// </summary>
    public Dictionary<ulong, List<string>> levelWinCutsceneIds = new Dictionary<ulong, List<string>>();
    public Dictionary<ulong, List<string>> levelFailedCutsceneIds = new Dictionary<ulong, List<string>>();
    /// <summary>
    /// Keyed by the key of a finished cutscene; the values are names that
    /// GetCutsceneFinishMapCutsceneId may turn into prefab paths.
    /// </summary>
    public Dictionary<string, List<string>> cutsceneFinishCutsceneIds = new Dictionary<string, List<string>>();

    /// <summary>
    /// Starts true, so the first CanPlayFeedback call computes the limit; OnUserTaskChanged sets it
    /// again.
    /// </summary>
    private bool _updatePlayFeedback = true;
    public static FeedbackConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FeedbackConfig();
            }
            return _instance;
        }
    }

    public void Init(bool loadFormConfFile = false)
    {
        // Clearing first keeps a repeated Init from mixing old and new entries, since the Read
        // methods only add entries and log keys already present.
        buildTaskLimit.Clear();
        enterMapCutsceneIds.Clear();
        levelWinCutsceneIds.Clear();
        levelFailedCutsceneIds.Clear();
        cutsceneFinishCutsceneIds.Clear();

        // Unbinding before binding again keeps repeated Init calls from registering
        // OnUserTaskChanged more than once.
        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
        ReadLimitData(loadFormConfFile);
        ReadUlongData(enterMapCutsceneIds, "EnterMapFeedbackConfig", loadFormConfFile);
        ReadUlongData(levelWinCutsceneIds, "LevelWinFeedbackConfig", loadFormConfFile);
        ReadUlongData(levelFailedCutsceneIds, "LevelFailedFeedbackConfig", loadFormConfFile);
        ReadStringData(cutsceneFinishCutsceneIds, "CutsceneFinishFeedbackConfig", loadFormConfFile);
        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
    }

    public bool CanPlayFeedback()
    {
        // When the flag is set, the result is recomputed from IsLimit; otherwise the value stored
        // on the last recompute is returned.
        if (_updatePlayFeedback)
        {
            _canPlayFeedback = !IsLimit();
        }
        return _canPlayFeedback;
    }

    /// <summary>
    /// True as soon as any listed task reports Build; an empty set gives false, so feedback is
    /// allowed.
    /// </summary>
    private bool IsLimit()
    {
        var user = GameManager.Instance.User;
        foreach (var key in buildTaskLimit)
        {
            var task = user.GetTaskInfo(key);
            if (task.Status == TaskStatus.Build)
            {
                return true;
            }
        }

        return false;
    }

    private void OnUserTaskChanged(object value)
    {
        _updatePlayFeedback = true;
    }

    /// <summary>
    /// A Win or Fail result selects its own table keyed by GameResultCount; any other result uses
    /// the enter table keyed by intoMapCount. For example, a Win with count 2 returns a random id
    /// from levelWinCutsceneIds[2], or from [0] if key 2 is absent.
    /// </summary>
    public string GetEnterMapCutsceneId()
    {
        var gameManager = GameManager.Instance;
        if (gameManager.GameResult == GameResult.Win)
        {
            return GetUlongCutsceneId(levelWinCutsceneIds, gameManager.GameResultCount);
        }
        else if (gameManager.GameResult == GameResult.Fail)
        {
            return GetUlongCutsceneId(levelFailedCutsceneIds, gameManager.GameResultCount);
        }
        return GetUlongCutsceneId(enterMapCutsceneIds, gameManager.intoMapCount);
    }

    /// <summary>
    /// A non-empty name whose key matches a TaskConfig item becomes a prefab path under that item's
    /// areaId folder, so area 3 and name "intro" give a path ending in 3/intro.prefab. With no
    /// matching item the bare name is returned, and an unknown key gives an empty string.
    /// </summary>
    public string GetCutsceneFinishMapCutsceneId(string key)
    {
        var name = GetStringCutsceneId(cutsceneFinishCutsceneIds, key);
        if (!string.IsNullOrEmpty(name) && cutsceneFinishCutsceneIds.ContainsKey(key))
        {
            var item = TaskConfig.Current.GetItem(key);
            if (item == null)
            {
                return name;
            }
            name = string.Format("Assets/Art/AbResources/Cutscence/{0}/{1}.prefab", item.areaId, name);
        }
        return name;
    }

    /// <summary>
    /// Tries the exact count, then key 0, then gives an empty string; with keys {0, 3}, count 3
    /// uses list 3 and count 5 uses list 0, and without key 0 count 5 yields an empty string.
    /// </summary>
    public string GetUlongCutsceneId(Dictionary<ulong, List<string>> dic, ulong count)
    {
        if (dic.ContainsKey(count))
        {
            return GetCutsceneId(dic[count]);
        }
        if (dic.ContainsKey(0))
        {
            return GetCutsceneId(dic[0]);
        }
        return string.Empty;
    }

    public string GetStringCutsceneId(Dictionary<string, List<string>> dic, string key)
    {
        if (dic.ContainsKey(key))
        {
            return GetCutsceneId(dic[key]);
        }
        return string.Empty;
    }

    /// <summary>
    /// The int overload of Random.Range excludes its maximum, so the index runs from 0 to Count -
    /// 1; an empty list gives an empty string.
    /// </summary>
    public string GetCutsceneId(List<string> values)
    {
        if (values.Count > 0)
        {
            return values[UnityEngine.Random.Range(0, values.Count)];
        }
        return string.Empty;
    }

    private Dictionary<string, QuabeRex.Utils.MTJSONObject> GetRawData(string confName)
    {
        Dictionary<string, QuabeRex.Utils.MTJSONObject> data = null;
        data = GameConfig.GetConfigCompeleteScene(confName);
        return data;
    }

    private void ReadLimitData(bool loadFormConfFile = false)
    {
        string confName = "FeedbackLimit";
        Dictionary<string, QuabeRex.Utils.MTJSONObject> data = null;
        // With the flag set, the raw JSON is read from the editor config path instead of the scene
        // config.
        if (loadFormConfFile)
        {
            string filePath = GameConfig.GetEditorConfigPath(confName);
            MTJSONObject json = MTJSON.Deserialize(FileUtil.ReadAllText(filePath, null, null), true);
            data = json.dict;
        }
        else
        {
            data = GetRawData(confName);
        }
        if (data != null)
        {
            // The error is only logged; reading continues with the first entry the enumerator
            // yields.
            if (data.Count != 1)
            {
                MTDebug.LogError("FeedbackConfig::ReadLimitData: Config should has only one object.");
            }
            var enumerator = data.GetEnumerator();
            enumerator.MoveNext();
            var item = enumerator.Current.Value.dict;
            if (item.Count > 0)
            {
                if (item.ContainsKey("TaskBuild"))
                {
                    var buildTaskData = item["TaskBuild"];
                    // Each element of the stringKeys array is added as a string.
                    for (int i = 0; i < buildTaskData["stringKeys"].count; ++i)
                    {
                        buildTaskLimit.Add(buildTaskData["stringKeys"].Get(i).s);
                    }
                }
            }
            else
            {
                MTDebug.LogError("FeedbackConfig::ReadLimitData: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("FeedbackConfig::ReadLimitData: Config is null.");
        }
    }

    private void ReadUlongData(Dictionary<ulong, List<string>> dic, string confName, bool loadFormConfFile = false)
    {
        Dictionary<string, QuabeRex.Utils.MTJSONObject> data = null;
        if (loadFormConfFile)
        {
            string filePath = GameConfig.GetEditorConfigPath(confName);
            MTJSONObject json = MTJSON.Deserialize(FileUtil.ReadAllText(filePath, null, null), true);
            data = json.dict;
        }
        else
        {
            data = GetRawData(confName);
        }
        if (data != null)
        {
            if (data.Count != 1)
            {
                MTDebug.LogError("FeedbackConfig::ReadUlongData: Config should has only one object. confName = " + confName);
            }
            var enumerator = data.GetEnumerator();
            enumerator.MoveNext();
            var item = enumerator.Current.Value.dict;
            if (item.Count > 0)
            {
                enumerator = item.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // ulong.Parse throws on a key that is not a non-negative integer, so
                    // count-keyed configs need numeric keys.
                    ulong key = ulong.Parse(enumerator.Current.Key);
                    // A key already in the table is logged, and the list stored first is kept.
                    if (dic.ContainsKey(key))
                    {
                        MTDebug.LogError("FeedbackConfig::ReadUlongData: Config should has same key = " + key + ", confName = " + confName);
                    }
                    else
                    {
                        List<string> values = new List<string>();
                        MTJSONObject jsonObj = enumerator.Current.Value;
                        // Each entry's cutscene array becomes the candidate list, in config order.
                        for (int i = 0; i < jsonObj["cutscene"].count; ++i)
                        {
                            values.Add(jsonObj["cutscene"].Get(i).s);
                        }
                        dic.Add(key, values);
                    }
                }
            }
            else
            {
                MTDebug.LogError("FeedbackConfig::ReadUlongData: Config has no items. confName = " + confName);
            }
        }
        else
        {
            MTDebug.LogError("FeedbackConfig::ReadUlongData: Config is null. confName = " + confName);
        }
    }

    private void ReadStringData(Dictionary<string, List<string>> dic, string confName, bool loadFormConfFile = false)
    {
        Dictionary<string, QuabeRex.Utils.MTJSONObject> data = null;
        if (loadFormConfFile)
        {
            string filePath = GameConfig.GetEditorConfigPath(confName);
            MTJSONObject json = MTJSON.Deserialize(FileUtil.ReadAllText(filePath, null, null), true);
            data = json.dict;
        }
        else
        {
            data = GetRawData(confName);
        }
        if (data != null)
        {
            if (data.Count != 1)
            {
                MTDebug.LogError("FeedbackConfig::ReadStringData: Config should has only one object. confName = " + confName);
            }
            var enumerator = data.GetEnumerator();
            enumerator.MoveNext();
            var item = enumerator.Current.Value.dict;
            if (item.Count > 0)
            {
                enumerator = item.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Same handling as ReadUlongData, except the keys stay strings, so no key
                    // parsing can fail here.
                    if (dic.ContainsKey(enumerator.Current.Key))
                    {
                        MTDebug.LogError("FeedbackConfig::ReadStringData: Config should has same key = " + enumerator.Current.Key + ", confName = " + confName);
                    }
                    else
                    {
                        List<string> values = new List<string>();
                        MTJSONObject jsonObj = enumerator.Current.Value;
                        for (int i = 0; i < jsonObj["cutscene"].count; ++i)
                        {
                            values.Add(jsonObj["cutscene"].Get(i).s);
                        }
                        dic.Add(enumerator.Current.Key, values);
                    }
                }
            }
            else
            {
                MTDebug.LogError("FeedbackConfig::ReadStringData: Config has no items. confName = " + confName);
            }
        }
        else
        {
            MTDebug.LogError("FeedbackConfig::ReadStringData: Config is null. confName = " + confName);
        }
    }
}
