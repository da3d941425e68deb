/*
 * Loads close-up definitions from the scene config into a singleton dictionary keyed by close-up
 * id and offers lookups on it. Each CloseupItem holds exactly two character slots, index 0 from
 * obj and anim and index 1 from obj2 and anim2, kept in parallel lists so one index selects the
 * object id, animation and resource path type together. SkinName and HasCharactor work on those
 * slot indices, and Init must run before any lookup finds an item.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class CloseupItem {
    public string id;
    public List<string> objectId = new List<string>();
    public List<string> anim = new List<string>();
    public List<string> animResourcePathType = new List<string>();

    public string objectIdListener;
    public string animListener;

    /// <summary>
    /// nextId and cutsceneName are copied from the config as given, defaulting to empty strings.
    /// </summary>
    public string nextId;
    public string cutsceneName;

    public CloseupItem(string id_) {
        id = id_;
    }

    /// <summary>
    /// 判断是不是两个角色，标记使用
    /// </summary>
    /// <returns>您需要Charactor的index</returns>
    /// <param name="id">Skin的名字.</param>
    public int HasCharactor(string id) {
        // Returns the first matching slot, so when both slots hold the same id the result is 0.
        for (int i = 0; i < objectId.Count; i++) {
            if (objectId[i] == id) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Only slots 0 and 1 exist after Init. An empty object id gives an empty name, the id Ghost
    /// maps to P0_None, and any other slot joins object id and animation with an underscore, e.g.
    /// objectId P1 with anim Idle gives P1_Idle.
    /// </summary>
    public string SkinName(int index) {
        if (objectId[index] == string.Empty) {
            return string.Empty;
        } else if (objectId[index] == "Ghost") {
            return "P0_None";
        } else {
            return string.Format("{0}_{1}", objectId[index], anim[index]);
        }
    }

    public override string ToString() {
        // Reads both slots by index, relying on Init having added two entries to each list.
        return string.Format("[CloseupItem] ToString id = {0}, objectId = {1}, anim = {2}, objectId = {3}, anim = {4}, nextId = {5}", id, objectId[0], anim[0], objectId[1], anim[1], nextId);
    }
}

public class CloseupConfig {
    #region Property

    private static CloseupConfig _instance;

    #endregion

    #region Data

    Dictionary<string, CloseupItem> _items = new Dictionary<string, CloseupItem>();

    #endregion

    #region Constructor

    CloseupConfig() {

    }

    #endregion

    #region Public Method

    public static CloseupConfig Current {
        get {
            if (_instance == null) {
                _instance = new CloseupConfig();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so changes made through it affect every later lookup.
    /// </summary>
    public Dictionary<string, CloseupItem> items {
        get { 
            return _items; 
        }
    }

    public Dictionary<string, CloseupItem>.KeyCollection GetItemKeys() {
        return _items.Keys;
    }

    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    public CloseupItem GetItem(string key) {
        if (_items.ContainsKey(key)) {
            return _items[key];
        }
        return null;
    }

    /// <summary>
    /// Clears and reloads from the scene config; only the first top-level object is read, and each
    /// of its children becomes one item under its own key.
    /// </summary>
    public void Init() {
        _items.Clear();

        const string configName = "Closeup";
        Dictionary<string, MTJSONObject> data = null;
        if (data == null) {
            data = GameConfig.GetConfigCompeleteScene(configName);
        }

        if (data != null) {
            if (data.Count != 1) {
                MTDebug.LogError("[CloseupConfig] Init Config should has only one object.");
            }
            var elem = data.GetEnumerator();
            elem.MoveNext();
            var infos = elem.Current.Value.dict;
            if (infos.Count > 0) {
                elem = infos.GetEnumerator();
                while (elem.MoveNext()) {
                    var key = elem.Current.Key;
                    var info = elem.Current.Value;

                    var item = new CloseupItem(key);

                    //原来的骨骼
                    item.objectId.Add(info.GetString("obj", string.Empty));
                    //原来表情
                    var animFirst = info.GetString("anim", string.Empty);
                    var arrFirst = animFirst.Split('/');	//2是animResource的类别,动画的名字
                    // For example "a/b" yields type a and anim b; a value without a slash,
                    // including an empty one, becomes the anim with an empty type; "a/b/c" also
                    // lands in the else branch and keeps only a as the anim.
                    if (arrFirst.Length == 2) {
                        item.animResourcePathType.Add(arrFirst[0]);
                        item.anim.Add(arrFirst[1]);
                    } else {
                        item.animResourcePathType.Add(string.Empty);
                        item.anim.Add(arrFirst[0]);
                    }
                    //骨骼和表情会再下一级特写有不同体现
                    item.nextId = info.GetString("next", string.Empty);

                    //第二个骨骼
                    item.objectId.Add(info.GetString("obj2", string.Empty));

                    // The second slot is parsed the same way, so each parallel list ends with two
                    // entries per item.
                    var animSecond = info.GetString("anim2", string.Empty);
                    var arrSecond = animSecond.Split('/');
                    if (arrSecond.Length == 2) {
                        item.animResourcePathType.Add(arrSecond[0]);
                        item.anim.Add(arrSecond[1]);
                    } else {
                        item.animResourcePathType.Add(string.Empty);
                        item.anim.Add(arrSecond[0]);
                    }

                    item.cutsceneName = info.GetString("cutsceneName", string.Empty);

                    _items.Add(key, item);
                }

            } else {
                MTDebug.LogError("[CloseupConfig] Init Config has no items.");
            }
        } else {
            MTDebug.LogError("[CloseupConfig] Init Config is null");
        }
    }

    public void DebugInfo() {
        var infos = _items.GetEnumerator();
        while (infos.MoveNext()) {
            MTDebug.Log("[CloseupConfig DebugInfo] {0}", infos.Current.Value.ToString());
        }
    }

    #endregion
}
