/*
 * Loads click-feedback entries from the scene config into a singleton, grouped by the object id
 * each entry targets, and answers which entries apply to a given object, click count and user.
 * GetItems filters each group through ClickFeedbackItem.IsActive and IsInClickCountArr, starting
 * at a random index so that matches come back in a rotated order. Activity results are cached:
 * each item keeps its last result, and a key is re-evaluated only on its first query after Init or
 * after a task, map or activity change clears the set of checked keys. Init must run before
 * GetItems can return anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

[Serializable]
public class ClickFeedbackItem {
    public string id;

    public string objId;
    public HashSet<string> actions = new HashSet<string>();
    public List<int> clickCounts = new List<int>();
    public List<string> activeTasks = new List<string>();
    public List<string> unactiveTasks = new List<string>();
    public List<string> cutsceneIds = new List<string>();
    public bool mutex;
    public List<string> unlockMaps = new List<string>();
    public ActivityType activeActivity;

    /// <summary>
    /// Result of the last evaluated check; returned unchanged when IsActive is called with check
    /// false, and false before any check has run.
    /// </summary>
    bool _active;

    public ClickFeedbackItem(string id_) {
        id = id_;
    }

    /// <summary>
    /// Recomputes only when check is true: the task conditions come first, then the current map
    /// must appear in unlockMaps (an empty list allows every map), then a set activeActivity must
    /// be started and have its resources ready. With check false it returns the cached value.
    /// </summary>
    public bool IsActive(bool check, UserModel user) {
        if (check) {
            _active = user.IsActive(activeTasks, unactiveTasks);
            if (_active) {
                if (unlockMaps.Count == 0) {
                    _active = true;
                } else {
                    _active = unlockMaps.Contains(user.CurrentMap.ToString());
                }
            }

            if (_active && activeActivity != ActivityType.Undefined) {
                if (Singleton<ActivityManager>.Instance.GetActivityPeriod(activeActivity) != ActivityPeriod.Started || Singleton<ActivityManager>.Instance.GetIsResReady(activeActivity) == false) {
                    _active = false;
                }
            }
        }

        return _active;
    }

    /// <summary>
    /// Exact entries match directly, and a 0 entry marks an open range. Between two numbers, as in
    /// [1, 3, 0, 10], it matches counts strictly between them: 5 passes at index 3 because the
    /// entry before 10 is 0 and 3 &lt; 5, while 2 fails at index 1 where the loop stops. A trailing
    /// 0 matches any count that reaches it, e.g. 5 in [1, 3, 0]; 12 in [1, 3, 0, 10] fails because
    /// it is above the last number.
    /// </summary>
    public bool IsInClickCountArr(int clickCount) {
        for (int i = 0; i < clickCounts.Count; i++) {
            if (clickCount == clickCounts[i]) {
                return true;
            } else if (clickCount < clickCounts[i]) {
                // Below index 2 there are no two earlier entries to form a range, so the search
                // ends with false.
                if (i < 2) {
                    break;
                }
                if (clickCounts[i - 1] == 0 && clickCounts[i-2] < clickCount) {
                    return true;
                }
            } else if (clickCounts[i] == 0) {
                if (i == clickCounts.Count - 1) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Range with int arguments excludes the upper bound, so every configured id can be picked; no
    /// ids gives an empty string.
    /// </summary>
    public string RandomCutsceneId() {
        if (cutsceneIds.Count == 0) {
            return string.Empty;
        }
        return cutsceneIds[UnityEngine.Random.Range(0, cutsceneIds.Count)];
    }

    /// <summary>
    /// Prints list sizes rather than list contents.
    /// </summary>
    public override string ToString() {
        return string.Format("[ClickFeedbackItem] ToString id = {0}, objId = {1}, cutsceneId = {2}, activeTasks = {3}, unactiveTasks = {4}, clickCounts = {5}, mutex = {6}, unlockMaps={7}, unActiveActivity={8}", id, objId, cutsceneIds.Count, activeTasks.Count, unactiveTasks.Count, clickCounts.Count, mutex,unlockMaps.Count,activeActivity.ToString());
    }
}

/// <summary>
/// Lazily created singleton; _items maps an object id to every entry targeting it, and
/// _checkItemKeys records which object ids have had their activity re-evaluated since the last
/// change.
/// </summary>
public class ClickFeedbackConfig {
    private static ClickFeedbackConfig _instance;
    private Dictionary<string, List<ClickFeedbackItem>> _items = new Dictionary<string, List<ClickFeedbackItem>>();
    private HashSet<string> _checkItemKeys = new HashSet<string>();

    ClickFeedbackConfig() {}

    public static ClickFeedbackConfig Current {
        get {
            if (_instance == null) {
                _instance = new ClickFeedbackConfig();
            }

            return _instance;
        }
    }

    #region Public Method
    /// <summary>
    /// Clears and refills the caller's list, so one list can be reused between calls. With 4
    /// entries and startIndex 2, entries are tested in the order 2, 3, 0, 1 and matches are
    /// appended in that order. An unknown key leaves the list empty and is not marked as checked.
    /// </summary>
    public void GetItems(ref List<ClickFeedbackItem> items, string key, int clickCount, UserModel user) {
        items.Clear();
        if (_items.ContainsKey(key)) {
            List<ClickFeedbackItem> clickFeedbackItems = _items[key];
            // True only on the first query for this key since the set was last cleared; later
            // queries reuse each item's cached activity.
            bool _checkResults = !_checkItemKeys.Contains(key);
            if (clickFeedbackItems.Count > 0) {
                int startIndex = UnityEngine.Random.Range(0, clickFeedbackItems.Count);
                for (int i = startIndex; i < clickFeedbackItems.Count; i++) {
                    if (clickFeedbackItems[i].IsActive(_checkResults, user) && clickFeedbackItems[i].IsInClickCountArr(clickCount)) {
                        items.Add(clickFeedbackItems[i]);
                    }
                }
                for (int i = 0; i < startIndex; i++) {
                    if (clickFeedbackItems[i].IsActive(_checkResults, user) && clickFeedbackItems[i].IsInClickCountArr(clickCount)) {
                        items.Add(clickFeedbackItems[i]);
                    }
                }
            }
            // The key is marked only after every item in the group has been evaluated with the
            // fresh check, so the cached values are complete before they are trusted.
            _checkItemKeys.Add(key);
        }
    }
    #endregion

    #region Private Method
    /// <summary>
    /// A task, map or activity change can alter the activity of any key, so each handler clears the
    /// whole set rather than single keys.
    /// </summary>
    void OnUserTaskChanged(object value) {
        _checkItemKeys.Clear();
    }

    void OnMapChange(object value) {
        _checkItemKeys.Clear();
    }

    void OnActivityStatusChange(ActivityType value) {
        if (_checkItemKeys != null)
        {
            _checkItemKeys.Clear();
        }
    }

    #endregion

    #region Public Method
    /// <summary>
    /// Rebuilds all entries from the config; the task and map handlers are unbound at the start and
    /// bound again only after loading. Only the first top-level object is read, even when the count
    /// check logs an error.
    /// </summary>
    public void Init() {
        _items.Clear();
        _checkItemKeys.Clear();
        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(),OnUserTaskChanged);
        ModelBinder.UnbindProp(ModelPropKey.CurrentMap.ToString(),OnMapChange);
        EventManager.RegisterEvent("ActivityManager.EVT_ACTIVITY_CLOSE", new Action<ActivityType>(OnActivityStatusChange));
        EventManager.RegisterEvent("ActivityManager.EVT_ACTIVITY_START", new Action<ActivityType>(OnActivityStatusChange));


        const string configName = "ClickFeedbackConfig";
        var data = GameConfig.GetConfigCompeleteScene(configName);

        if (data != null) {
            if (data.Count != 1) {
                MTDebug.LogError("[ClickFeedbackConfig] Init Config should has only one object.");
            }
            var elem = data.GetEnumerator();
            elem.MoveNext();
            var infos = elem.Current.Value.dict;
            if (infos.Count > 0) {
                elem = infos.GetEnumerator();
                while (elem.MoveNext()) {
                    var key = elem.Current.Key;
                    var info = elem.Current.Value;
                    var item = new ClickFeedbackItem(key);

                    item.objId = info.GetString("obj", string.Empty);
                    // Any nonzero mutex value counts as true.
                    item.mutex = info.GetInt("mutex", 0) != 0;
                    for (int i = 0; i < info["actions"].count; i++) {
                        item.actions.Add(info["actions"].Get(i).s);
                    }
                    for (int i = 0; i < info["clickCount"].count; i++) {
                        item.clickCounts.Add(info["clickCount"].Get(i).i);
                    }
                    for (int i = 0; i < info["active"].count; i++) {
                        item.activeTasks.Add(info["active"].Get(i).s);
                    }
                    for (int i = 0; i < info["unactive"].count; i++) {
                        item.unactiveTasks.Add(info["unactive"].Get(i).s);
                    }
                    for (int i = 0; i < info["cutscene"].count; i++) {
                        item.cutsceneIds.Add(info["cutscene"].Get(i).s);
                    }
                    // A mismatch is only logged; the item is still added.
                    if (item.activeTasks.Count != item.unactiveTasks.Count) {
                        MTDebug.LogError("[ClickFeedbackConfig] Init item.activeTasks.Count != item.unactiveTasks.Count. item = " + item.ToString());
                    }
                    for (int i = 0; i < info["unlockMaps"].count; i++) {
                        item.unlockMaps.Add(info["unlockMaps"].Get(i).s);
                    }

                    // A missing, empty or unknown name leaves activeActivity as Undefined, which
                    // makes IsActive skip the activity check; Enum.IsDefined compares names
                    // case-sensitively.
                    var activeActivityStr = info.GetString("activeActivity", string.Empty);
                    if (!Enum.IsDefined(typeof(ActivityType), activeActivityStr)) {
                        item.activeActivity = ActivityType.Undefined;
                    } else {
                        item.activeActivity = (ActivityType)Enum.Parse(typeof(ActivityType), activeActivityStr);
                    }

                    // Several entries may share an objId; they go into one list in the order the
                    // config dictionary enumerates them.
                    if (!_items.ContainsKey(item.objId)) {
                        _items.Add(item.objId, new List<ClickFeedbackItem>());
                    }
                    _items[item.objId].Add(item);
                }
            } else {
                MTDebug.LogError("[ClickFeedbackConfig] Init Config has no items.");
            }
        } else {
            MTDebug.LogError("[ClickFeedbackConfig] Init Config is null");
        }

        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
        ModelBinder.BindProp(ModelPropKey.CurrentMap.ToString(), OnMapChange);
    }

    public void DebugInfo() {
        var infos = _items.GetEnumerator();
        while (infos.MoveNext()) {
            foreach (var item in infos.Current.Value) {
                MTDebug.Log("[ClickFeedbackConfig DebugInfo] {0}", item.ToString());
            }
        }
    }
    #endregion
}
