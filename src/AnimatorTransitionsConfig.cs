/*
 * Loads animator transition settings for each character: a list of source-to-destination state
 * pairs, plus a "defaultStates" map from key to one string. Init parses the pairs into
 * AnimatorTransitionConfItem objects held in transitions. It then builds transitionsDic, an index
 * from character and source state to the destination states. GetTransitionsStates walks that index
 * to collect every state reachable from a given one. SerializeToJson writes transitions and
 * defaultStates back in the shape Init reads. Lookups find nothing until Init has run on the
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuabeRex.Utils;

/// <summary>
/// One directed edge between two animator states, stored under the JSON keys "sourceAnimatorState"
/// and "desAnimatorState".
/// </summary>
public class AnimatorTransitionConfItem
{
    public string sourceAnimatorState;
    public string desAnimatorState;

    public AnimatorTransitionConfItem(string source, string des)
    {
        this.sourceAnimatorState = source;
        this.desAnimatorState = des;
    }

    /// <summary>
    /// Reads the same two keys that SerializeToJson writes, so an item survives a round trip.
    /// </summary>
    public AnimatorTransitionConfItem(MTJSONObject data)
    {
        this.DeserializeFromJson(data);
    }

    public void DeserializeFromJson(MTJSONObject data)
    {
        this.sourceAnimatorState = data.GetString("sourceAnimatorState");
        this.desAnimatorState = data.GetString("desAnimatorState");
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject ret = MTJSONObject.CreateDict();

        ret.Set("sourceAnimatorState", sourceAnimatorState);
        ret.Set("desAnimatorState", desAnimatorState);

        return ret;
    }
}

public class AnimatorTransitionsConfig
{
    #region Instance
    public static AnimatorTransitionsConfig _instance = null;
    public static AnimatorTransitionsConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnimatorTransitionsConfig();
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Init is the only code that fills transitionsDic from transitions; editing transitions later
    /// does not update the index.
    /// </summary>
    public Dictionary<string, List<AnimatorTransitionConfItem>> transitions;
    public Dictionary<string, Dictionary<string, List<string>>> transitionsDic;

    public Dictionary<string, string> defaultStates;

    public  AnimatorTransitionsConfig()
    {
        this.transitions = new Dictionary<string, List<AnimatorTransitionConfItem>>();
        this.defaultStates = new Dictionary<string, string>();
        this.transitionsDic = new Dictionary<string, Dictionary<string, List<string>>>();
    }

    /// <summary>
    /// Depth-first walk that appends to the caller's list; each state already in the list is
    /// skipped, which prevents duplicates and stops cycles. With A-&gt;B, B-&gt;C and C-&gt;A,
    /// starting at A with an empty list gives [B, C, A]. Entries the caller put in beforehand also
    /// count as visited, so they are neither added nor expanded. An unknown character or state
    /// leaves the list unchanged.
    /// </summary>
    public void GetTransitionsStates(string charactor, string statusAnim,ref List<string> transitionsStates)
    {
        if (transitionsDic == null || !transitionsDic.ContainsKey(charactor) || !transitionsDic[charactor].ContainsKey(statusAnim))
        {
            return;
        }

        List<string> transition = transitionsDic[charactor][statusAnim];
        for (int i = 0; i < transition.Count; i++)
        {
            string statusTmp = transition[i];
            if (transitionsStates.Contains(statusTmp))
            {
                continue;
            }
            transitionsStates.Add(statusTmp);
            // Recursing only after adding the state keeps a cycle back to it from looping forever.
            this.GetTransitionsStates(charactor, statusTmp, ref transitionsStates);
        }
    }

    public void Init(bool loadFormConfFile = false)
    {
        // The null checks and the clears let Init run repeatedly, each run replacing the previous
        // data.
        if (transitions == null)
        {
            transitions = new Dictionary<string, List<AnimatorTransitionConfItem>>();
        }
        if (defaultStates == null)
        {
            defaultStates = new Dictionary<string, string>();
        }
        if (transitionsDic == null)
        {
            transitionsDic = new Dictionary<string, Dictionary<string, List<string>>>();
        }

        transitions.Clear();
        defaultStates.Clear();
        transitionsDic.Clear();

        string confName = "AnimatorTransitionsConf";
        Dictionary<string, MTJSONObject> conf = null;
        if (loadFormConfFile)
        {
            string configPath = GameConfig.GetEditorConfigPath(confName);
            MTJSONObject configObj = MTJSON.Deserialize(FileUtil.ReadAllText(configPath), true);
            if (configObj == null)
            {
                return;
            }
            conf = configObj.dict;
        }
        else
        {
            conf = GameConfig.GetConfigCompeleteScene(confName);
        }

        if (conf != null)
        {
            // A count other than two only logs an error, and parsing continues whenever at least
            // one entry exists.
            if (conf.Count != 2)
            {
                MTDebug.LogError("[AnimatorTransitionsConfig] Init AnimatorTransitionsConf should has only one object.");
            }
            if (conf.Count > 0)
            {
                //解析传送门及主流程、巡游、对话等相关动作
                Dictionary<string, MTJSONObject> defaultStatesDic = conf["defaultStates"].dict;
                // This local shadows the field of the same name, so the index built further down
                // is reached through this.transitionsDic.
                Dictionary<string, MTJSONObject> transitionsDic = conf["transitions"].dict;
                foreach (var item in transitionsDic)
                {
                    string charactorTmp = item.Key;
                    MTJSONObject transitionItem = item.Value;
                    List<MTJSONObject> dataList = transitionItem.list;
                    string keyValue = item.Key;
                    transitions.Add(keyValue, new List<AnimatorTransitionConfItem>());
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        transitions[keyValue].Add(new AnimatorTransitionConfItem(dataList[i]));
                    }

                }
                // Each default-state value is taken as its string form.
                foreach (var item in defaultStatesDic)
                {
                    defaultStates.Add(item.Key, item.Value.s);
                }

                // Destinations keep config order, and a repeated pair gives a repeated
                // destination; for example Hero with (Idle,Run) and (Idle,Jump) gives
                // transitionsDic["Hero"]["Idle"] = [Run, Jump].
                foreach (var transitionItem in transitions)
                {
                    string charactor = transitionItem.Key;
                    if (!this.transitionsDic.ContainsKey(charactor))
                    {
                        this.transitionsDic.Add(charactor, new Dictionary<string, List<string>>());
                    }

                    for (int i = 0; i < transitionItem.Value.Count; i++)
                    {
                        AnimatorTransitionConfItem tran = transitionItem.Value[i];
                        if (!this.transitionsDic[charactor].ContainsKey(tran.sourceAnimatorState))
                        {
                            this.transitionsDic[charactor].Add(tran.sourceAnimatorState, new List<string>());
                        }

                        this.transitionsDic[charactor][tran.sourceAnimatorState].Add(tran.desAnimatorState);
                    }
                }

            }
            else
            {
                MTDebug.LogError("[AnimatorTransitionsConfig] Init config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[AnimatorTransitionsConfig] Init config is null");
        }
    }

    /// <summary>
    /// Serializes from transitions rather than transitionsDic, producing
    /// {"transitions":{character:[items]},"defaultStates":{key:value}}.
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject transs = MTJSONObject.CreateDict();
        foreach (var item in transitions)
        {
            MTJSONObject list = MTJSONObject.CreateList();
            for (int i = 0; i < item.Value.Count; i++)
            {
                list.Add(item.Value[i].SerializeToJson());
            }
            transs.Set(item.Key, list);
        }

        MTJSONObject defaultStatesJson = MTJSONObject.CreateDict();
        foreach (var item in defaultStates)
        {
            defaultStatesJson.Set(item.Key, item.Value);
        }

        MTJSONObject ret = MTJSONObject.CreateDict();
        ret.Set("transitions", transs);
        ret.Set("defaultStates", defaultStatesJson);
        return ret;
    }
}
