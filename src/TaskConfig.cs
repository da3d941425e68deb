using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The map tasks, read from the table "TaskConfig" (columns as KeyTaskConfigEnum names them):
/// active (the tasks that must be finished before it opens), groupPre (the task before it in its
/// stage group), icon, star (its cost), buildTime, buildFree, sBuildCSID / eBuildCSID (the
/// cutscenes of building's start and end), localMailWhenFinish, areaId, unLockCharactor,
/// unLockFunFact. A stage group is a chain of groupPre links; its head has none of its own.
/// </summary>
public class TaskConfig
{
    private const string CONFIG_NAME = "TaskConfig";

    private static TaskConfig _instance;

    private readonly Dictionary<string, TaskItem> _items = new Dictionary<string, TaskItem>();
    // task id -> the tasks that list it under active (those that finishing it may open)
    private readonly Dictionary<string, List<string>> _effectItems = new Dictionary<string, List<string>>();
    // group head -> the group's tasks in order
    private readonly Dictionary<string, List<string>> _groups = new Dictionary<string, List<string>>();

    private TaskConfig()
    {
    }

    public static TaskConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TaskConfig();
            }
            return _instance;
        }
    }

    public Dictionary<string, TaskItem> items
    {
        get { return _items; }
    }

    public TaskItem GetItem(string key)
    {
        TaskItem item;
        if (key != null && _items.TryGetValue(key, out item))
        {
            return item;
        }
        return null;
    }

    /// <summary>The tasks that wait for this one among others; null when none does.</summary>
    public List<string> GetEffectItems(string key)
    {
        List<string> list;
        return key != null && _effectItems.TryGetValue(key, out list) ? list : null;
    }

    /// <summary>The tasks of the stage group that groupHead begins, in order; empty for no group.</summary>
    public List<string> GetGroups(string groupHead)
    {
        List<string> list;
        return groupHead != null && _groups.TryGetValue(groupHead, out list) ? list : new List<string>();
    }

    public bool IsInGroup(string key)
    {
        TaskItem item = GetItem(key);
        return item != null && item.groupIndex >= 0;
    }

    public bool IsGroupFirst(string key)
    {
        TaskItem item = GetItem(key);
        return item != null && item.groupIndex == 0;
    }

    public bool IsGroupLast(string key)
    {
        TaskItem item = GetItem(key);
        return item != null && item.groupIndex >= 0 && item.groupIndex == GetGroups(item.groupHead).Count - 1;
    }

    /// <summary>
    /// Logs each character and fun fact that a task unlocks but CharacterInfoConfig does not know
    /// or gives to another task.
    /// </summary>
    public void CheckCharacterConfig()
    {
        var config = CharacterInfoConfig.Current;
        foreach (var item in _items.Values)
        {
            foreach (string charactor in item.UnLockCharactors)
            {
                CharacterInfoItem info;
                if (!config.characterInfos.TryGetValue(charactor, out info) || info.taskId != item.id)
                {
                    MTDebug.LogError("[TaskConfig] task " + item.id + " unlocks character " + charactor + ", which CharacterInfoConfig gives to another task or does not have");
                }
            }
            foreach (string fact in item.UnlockFunFacts)
            {
                FunFactItem info;
                if (!config.funfacts.TryGetValue(fact, out info) || info.taskId != item.id)
                {
                    MTDebug.LogError("[TaskConfig] task " + item.id + " unlocks fun fact " + fact + ", which CharacterInfoConfig gives to another task or does not have");
                }
            }
        }
    }

    /// <summary>
    /// Reads the table again, replacing what was read before.
    /// </summary>
    public void Init(bool loadFormConfFile = false)
    {
        _items.Clear();
        _effectItems.Clear();
        _groups.Clear();

        MTJSONObject rows = ConfigTableUtil.ReadRows(CONFIG_NAME, loadFormConfFile);
        if (rows == null)
        {
            return;
        }
        var groupPres = new Dictionary<string, string>();
        foreach (var pair in rows.dict)
        {
            MTJSONObject json = pair.Value;
            TaskItem item = new TaskItem(pair.Key);
            item.activeTaskArr.AddRange(ConfigTableUtil.ReadStrings(json, KeyTaskConfigEnum.active.ToString(), true));
            item.icon = json.GetString(KeyTaskConfigEnum.icon.ToString(), string.Empty);
            item.starCost = json.GetInt(KeyTaskConfigEnum.star.ToString());
            item.buildTime = json.GetLong(KeyTaskConfigEnum.buildTime.ToString());
            item.buildFree = json.GetBool(KeyTaskConfigEnum.buildFree.ToString());
            item.sBuildCutsceneId = json.GetString(KeyTaskConfigEnum.sBuildCSID.ToString(), string.Empty);
            item.eBuildCutsceneId = json.GetString(KeyTaskConfigEnum.eBuildCSID.ToString(), string.Empty);
            item.localMailWhenFinish = ConfigTableUtil.ReadStrings(json, KeyTaskConfigEnum.localMailWhenFinish.ToString(), true).ToArray();
            item.areaId = json.GetString(KeyTaskConfigEnum.areaId.ToString(), string.Empty);
            item.UnLockCharactors = ConfigTableUtil.ReadStrings(json, KeyTaskConfigEnum.unLockCharactor.ToString(), true).ToArray();
            item.UnlockFunFacts = ConfigTableUtil.ReadStrings(json, KeyTaskConfigEnum.unLockFunFact.ToString(), true).ToArray();
            string groupPre = json.GetString(KeyTaskConfigEnum.groupPre.ToString(), string.Empty);
            if (!string.IsNullOrEmpty(groupPre))
            {
                groupPres[item.id] = groupPre;
            }
            _items.Add(item.id, item);

            foreach (string pre in item.activeTaskArr)
            {
                List<string> list;
                if (!_effectItems.TryGetValue(pre, out list))
                {
                    list = new List<string>();
                    _effectItems.Add(pre, list);
                }
                list.Add(item.id);
            }
        }
        InitGroups(groupPres);
    }

    /// <summary>
    /// A task named as another's groupPre, and having none itself, heads a group; the group runs
    /// along the groupPre links from it.
    /// </summary>
    private void InitGroups(Dictionary<string, string> groupPres)
    {
        var next = new Dictionary<string, string>();
        foreach (var pair in groupPres)
        {
            next[pair.Value] = pair.Key;
        }
        foreach (var item in _items.Values)
        {
            if (groupPres.ContainsKey(item.id) || !next.ContainsKey(item.id))
            {
                continue;
            }
            var group = new List<string>();
            for (string id = item.id; id != null && !group.Contains(id); )
            {
                TaskItem member = GetItem(id);
                if (member == null)
                {
                    MTDebug.LogError("[TaskConfig] groupPre names a task that does not exist: " + id);
                    break;
                }
                member.groupHead = item.id;
                member.groupIndex = group.Count;
                group.Add(id);
                string following;
                id = next.TryGetValue(id, out following) ? following : null;
            }
            _groups.Add(item.id, group);
        }
    }
}
