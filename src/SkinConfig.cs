/*
 * Loads three JSON configs into one lazily created singleton and answers skin lookups from them. A
 * skin id maps to a SkinItem, whose skinInfoID leads to a table of SkinInfoItem variants keyed by
 * integer index, and "id_index" strings address a single variant. Groups list candidate indices
 * and mutually exclusive pairs; GenerateAllIndexGroups enumerates every allowed combination once
 * at load, and RandomIndexGroups later copies one of them out at random. Init must run before any
 * lookup: it rebuilds the group tables, then calls InitSkinConfig and InitSkinInfoConfig, which
 * clear and refill the other tables.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// One purchasable variant of a skin, identified by the pair (id, index), with its price, unlock
/// rules and cutscenes as filled by InitSkinInfoConfig.
/// </summary>
[SerializeField]
public class SkinInfoItem
{
    public string id;
    public int index;
    //是否可以通过拜访解锁
    public int unlockByVisit;
    //是否初始免费
    public bool initFree;
    //金币价格
    public int coinCost;
    //区域图标
    public string icon;
    //演出ID(随机一个，方便扩展)
    public string[] cutsceneIds;
    //用于编辑器是否显示
    public string location;
    //编辑器的图片索引
    public string editorIcon;
    //家具类型
    public string furnitureType;

    public SkinInfoItem(string id_, int index_)
    {
        id = id_;
        index = index_;
    }

    public string Name
    {
        get
        {
            // The localization key is built from GetKey, so skin "bed" index 2 looks up
            // "skin.name.bed_2".
            return LangConfig.Current.GetLangByKey("skin.name." + GetKey());
        }
    }

    public string FurnitureTypeName
    {
        get{
            return LangConfig.Current.GetLangByKey("furnitureType.name." + furnitureType);
        }
    }

    /// <summary>
    /// Picks again on every read, so two reads can return different ids; Random.Range with int
    /// bounds excludes the upper bound, so every element can be chosen.
    /// </summary>
    public string CutsceneId
    {
        get
        {
            if (cutsceneIds.Length > 0)
            {
                return cutsceneIds[UnityEngine.Random.Range(0, cutsceneIds.Length)];
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public bool CanUnlockByVisit()
    {
        // Only the exact value 1 counts as unlockable; any other value, including other non-zero
        // values, returns false.
        return unlockByVisit == 1;
    }

    /// <summary>
    /// Inverse of GetIdAndIndex: id "bed" and index 2 give "bed_2".
    /// </summary>
    public string GetKey()
    {
        return string.Format("{0}_{1}", id, index);
    }

    /// <summary>
    /// Splits on every underscore, so only keys with exactly one underscore parse: "bed_2" gives
    /// ("bed", 2), while "my_bed_2" or "bed" give (string.Empty, 0). int.Parse throws if the part
    /// after the underscore isn't an integer.
    /// </summary>
    public static void GetIdAndIndex(string key, out string id, out int index)
    {
        string[] idx = key.Split('_');
        if (idx.Length != 2)
        {
            id = string.Empty;
            index = 0;
        }
        else
        {
            id = idx[0];
            index = int.Parse(idx[1]);
        }
    }

    /// <summary>
    /// Unlike GetIdAndIndex there is no part-count check: "bed_2_x" gives ("bed", 2) and the extra
    /// part is ignored.
    /// </summary>
    public static void GetItemKeyByKey(string key, out string id, out int index)
    {
        string[] k = key.Split('_');
        id = k[0];
        index = int.Parse(k[1]);
    }

    public override string ToString()
    {
        // The cutsceneId slot prints the number of cutscene ids, not an id.
        return string.Format("[SkinItem] ToString index = {0}, initFree = {1}, coinCost = {2}, id = {3}, cutsceneId = {4}, unlockByVisit = {5}",
                index, initFree, coinCost, id, cutsceneIds.Length, unlockByVisit);
    }

}

/// <summary>
/// A placeable skin slot: its id, the skinInfoID that selects its table of variants, and the map
/// object ids it covers.
/// </summary>
[System.Serializable]
public class SkinItem
{
    public SkinItem(string id_)
    {
        id = id_;
    }

    public string id;
    // 皮肤数据ID
    public string skinInfoID;
    // 此ID对应的对象
    public List<string> objs = new List<string>();

    public override string ToString()
    {
        return string.Format("[SkinItem] ToString id = {0}, skinInfoID = {1}", id, skinInfoID);
    }
}

/// <summary>
/// A group of skins with candidate indices and exclusion pairs, from which random starting index
/// sets are drawn.
/// </summary>
[System.Serializable]
public class SkinGroupItem
{
    public SkinGroupItem(string id_)
    {
        id = id_;
    }

    public string id;
    // 系数index必须有且只有3个
    public List<int> index = new List<int>();
    // 对应的皮肤ID
    public List<string> skinIds = new List<string>();

    // 所有index的结合，用于随机场景初始化家具时使用
    private List<HashSet<int>> _allIndexGroups = new List<HashSet<int>>();

    /// <summary>
    /// Exposes the live list, so callers see the combinations GenerateAllIndexGroups built and any
    /// change they make to it.
    /// </summary>
    public List<HashSet<int>> AllIndexGroups { get { return _allIndexGroups; } }

    /// <summary>
    /// The caller's set is cleared first and then filled with a copy of one stored combination, so
    /// the stored sets are never handed out; with no combinations the caller ends up with an empty
    /// set.
    /// </summary>
    public void RandomIndexGroups(ref HashSet<int> indexGroups)
    {
        indexGroups.Clear();
        if (_allIndexGroups.Count == 0)
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, _allIndexGroups.Count);
        foreach (int i in _allIndexGroups[index])
        {
            indexGroups.Add(i);
        }
    }

    /// <summary>
    /// 生成3个系数的所有组合
    /// </summary>
    /// <param name="index"></param>
    public void GenerateAllIndexGroups(List<int> index, Dictionary<int, HashSet<int>> mutex)
    {
        // Rebuilds from scratch, so calling it again replaces earlier combinations instead of
        // appending.
        _allIndexGroups.Clear();
        if (index.Count == 0)
        {
            return;
        }

        // Both sets start empty; FormIndexGroup adds and removes entries as it backtracks, so they
        // are empty again when it returns.
        HashSet<int> selectMutex = new HashSet<int>();
        HashSet<int> selectIndex = new HashSet<int>();
        FormIndexGroup(selectIndex, selectMutex, 0, index, mutex);
    }

    /// <summary>
    /// Depth-first search over positions in index: each level picks one position at or after
    /// startIndex whose value isn't excluded, adds that value's mutex partners to selectMutex,
    /// recurses, then undoes both. With index [1,2,3,4], mutex 1↔2 and a target of 3, picking 1
    /// excludes 2, yielding {1,3,4}; backtracking frees 2, yielding {2,3,4}; only those two are
    /// stored.
    /// </summary>
    private void FormIndexGroup(HashSet<int> selectIndex, HashSet<int> selectMutex, int startIndex, List<int> index, Dictionary<int, HashSet<int>> mutex)
    {
        // Stores a copy because selectIndex keeps changing during the search.
        if (selectIndex.Count == GameConfig.SKINGROUP_INIT_COUNT)
        {
            HashSet<int> arr = new HashSet<int>();
            foreach (int i in selectIndex)
            {
                arr.Add(i);
            }
            _allIndexGroups.Add(arr);
            return;
        }
        for (int i = startIndex; i < index.Count; i++)
        {
            int validIndex = GetValidIndex(selectMutex, i, index);
            if (validIndex == -1)
            {
                // 越界
                continue;
            }
            // Jumps the loop variable past excluded positions; the loop's i++ then continues from
            // the position after the one picked.
            i = validIndex;

            selectIndex.Add(index[i]);
            // Records only the exclusions this level actually added, so when undoing it leaves in
            // place any that an earlier pick added too.
            List<int> addedMutex = new List<int>();
            if (mutex.ContainsKey(index[i]))
            {
                foreach (int m in mutex[index[i]])
                {
                    if (selectMutex.Add(m))
                    {
                        addedMutex.Add(m);
                    }
                }
            }
            FormIndexGroup(selectIndex, selectMutex, i + 1, index, mutex);
            selectIndex.Remove(index[i]);
            if (mutex.ContainsKey(index[i]))
            {
                foreach (int m in addedMutex)
                {
                    selectMutex.Remove(m);
                }
            }
        }

    }

    /// <summary>
    /// Returns the first position from startIndex whose value isn't currently excluded, or -1 if
    /// none remains.
    /// </summary>
    private int GetValidIndex(HashSet<int> selectMutex, int startIndex, List<int> index)
    {
        for (int i = startIndex; i < index.Count; i++)
        {
            if (!selectMutex.Contains(index[i]))
            {
                return i;
            }
        }
        return -1;
    }

    public override string ToString()
    {
        // Each entry is prefixed by a comma, so non-empty text starts with ",".
        string skinIdsText = string.Empty;
        for (int i = 0; i < skinIds.Count; i++)
        {
            skinIdsText = skinIdsText + "," + skinIds[i];
        }
        string indexGroupsText = string.Empty;
        for (int i = 0; i < _allIndexGroups.Count; i++)
        {
            indexGroupsText = indexGroupsText + "," + _allIndexGroups[i];
        }
        return string.Format("[SkinGroupItem] ToString id = {0}, skinIds = {1}, _allIndexGroups = {2}",
                id, skinIdsText, indexGroupsText);
    }
}

public class SkinConfig
{
    /// <summary>
    /// Created on the first read of Current; the constructor is private so Current is the only way
    /// to get an instance.
    /// </summary>
    private static SkinConfig _instance;
    private Dictionary<string, SkinItem> _skinItems = new Dictionary<string, SkinItem>();
    /// <summary>
    /// Skin id to the id of the group listing it; if a skin appears in several groups, the first
    /// group read is kept.
    /// </summary>
    private Dictionary<string, string> _skinIdToGroupId = new Dictionary<string, string>();
    private Dictionary<string, SkinGroupItem> _groupItems = new Dictionary<string, SkinGroupItem>();
    /// <summary>
    /// skinInfoID to index to variant; the outer key is the "id" field of each SkinInfoConfig
    /// entry.
    /// </summary>
    private Dictionary<string, Dictionary<int, SkinInfoItem>> _skinInfos = new Dictionary<string, Dictionary<int, SkinInfoItem>>();
    // 用于换皮肤后对上流下载的照片，重新绑定
    private Dictionary<string, List<string>> _skinInfoGroup = new Dictionary<string, List<string>>();

    private SkinConfig()
    {
    }

    public static SkinConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SkinConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// These accessors return the live dictionaries, so changes made by callers alter later
    /// lookups, and Init clears and refills the same objects.
    /// </summary>
    public Dictionary<string, SkinGroupItem> groupItems
    {
        get { return _groupItems; }
    }

    public Dictionary<string, SkinItem> skinItems
    {
        get { return _skinItems; }
    }

    public Dictionary<string, Dictionary<int, SkinInfoItem>> skinInfos
    {
        get { return _skinInfos; }
    }
    
    public Dictionary<string, List<string>> skinInfoGroup
    {
        get { return _skinInfoGroup; }
    }

    public Dictionary<string, SkinItem>.KeyCollection GetItemKeys()
    {
        return _skinItems.Keys;
    }

    /// <summary>
    /// Parses an "id_index" key and resolves it via the skin's skinInfoID; a key that doesn't parse
    /// looks up id string.Empty, which normally yields null.
    /// </summary>
    public SkinInfoItem GetItem(string key)
    {
        string skinID;
        int index;
        SkinInfoItem.GetIdAndIndex(key, out skinID, out index);
        return GetSkinInfoItemBySkinID(skinID, index);
    }

    /// <summary>
    /// 通过SkinID和Index获得对应的SkinInfoItem
    /// </summary>
    /// <param name="skinID"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public SkinInfoItem GetSkinInfoItemBySkinID(string skinID, int index)
    {
        // Goes skin id, then skinInfoID, then index; a miss at any step returns null.
        if (_skinItems.ContainsKey(skinID))
        {
            SkinItem item = _skinItems[skinID];
            if (_skinInfos.ContainsKey(item.skinInfoID))
            {
                Dictionary<int, SkinInfoItem> list = _skinInfos[item.skinInfoID];
                if (list.ContainsKey(index))
                {
                    return list[index];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取是否启用，需要SkinItem中关联的所有MapObject都打开
    /// </summary>
    /// <param name="key"></param>
    /// <param name="user"></param>
    /// <returns></returns>
    public bool IsActive(string key, UserModel user)
    {
        bool isActive = false;

        // An unknown key gives false; a known skin with an empty objs list gives true, since the
        // loop has nothing to reject.
        SkinItem item = GetSkinItem(key);
        if (item != null)
        {
            isActive = true;
            for (int i = 0; i < item.objs.Count; i++)
            {
                MapObjectItem mapObject = MapObjectConfig.Current.GetItem(item.objs[i]);
                if (mapObject == null || !mapObject.IsActive(user))
                {
                    isActive = false;
                    break;
                }
            }
        }

        return isActive;
    }

    /// <summary>
    /// 是否可以被编辑
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool CanEdit(string key)
    {
        // A skin counts as editable only when its info table holds more than one variant, so there
        // is something to switch to.
        if (_skinItems.ContainsKey(key))
        {
            if (_skinInfos.ContainsKey(_skinItems[key].skinInfoID))
            {
                Dictionary<int, SkinInfoItem> infoItem = _skinInfos[_skinItems[key].skinInfoID];
                return infoItem.Count > 1;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public SkinItem GetSkinItem(string key)
    {
        if (_skinItems.ContainsKey(key))
        {
            return _skinItems[key];
        }
        return null;
    }

    /// <summary>
    /// Linear scan of all skins; the result lists every skin whose skinInfoID matches, in
    /// dictionary order.
    /// </summary>
    public List<SkinItem> GetItemsBySkinInfoId(string skinInfoId)
    {
        List<SkinItem> skins = new List<SkinItem>();
        foreach (KeyValuePair<string, SkinItem> kv in _skinItems)
        {
            if (kv.Value.skinInfoID == skinInfoId)
            {
                skins.Add(kv.Value);
            }
        }
        return skins;
    }

    /// <summary>
    /// On a hit this returns the stored dictionary itself, so edits go into the config; on a miss
    /// it returns a new empty one, so callers need no null check.
    /// </summary>
    public Dictionary<int, SkinInfoItem> GetSkinInfoItemsBySkinID(string skinID)
    {
        if (_skinItems.ContainsKey(skinID))
        {
            if (_skinInfos.ContainsKey(_skinItems[skinID].skinInfoID))
            {
                return _skinInfos[_skinItems[skinID].skinInfoID];
            }
            else
            {
                return new Dictionary<int, SkinInfoItem>();
            }
        }
        return new Dictionary<int, SkinInfoItem>();
    }

    public SkinInfoItem GetSkinInfoItem(string skinInfoID, int index)
    {
        if (_skinInfos.ContainsKey(skinInfoID))
        {
            Dictionary<int, SkinInfoItem> tmp = _skinInfos[skinInfoID];
            if (tmp.ContainsKey(index))
            {
                return tmp[index];
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    public SkinGroupItem GetGroupItems(string key)
    {
        if (_groupItems.ContainsKey(key))
        {
            return _groupItems[key];
        }
        return null;
    }

    public string GetGroupIdBySkinId(string id)
    {
        if (_skinIdToGroupId.ContainsKey(id))
        {
            return _skinIdToGroupId[id];
        }
        return null;
    }

    /// <summary>
    /// In editor mode each config is read from its file path; otherwise it comes from GameConfig.
    /// The group tables are cleared here, and the skin and info tables are cleared in the two calls
    /// at the end, which still run when the group config fails to load.
    /// </summary>
    public void Init(bool loadFormConfFile = false)
    {
        _skinIdToGroupId.Clear();
        _groupItems.Clear();
        string configId = "SkinGroupConfig";
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dict = null;
        if (loadFormConfFile)
        {
            string path = GameConfig.GetEditorConfigPath(configId);
            QuabeRex.Utils.MTJSONObject json = QuabeRex.Utils.MTJSON.Deserialize(
                QuabeRex.Utils.FileUtil.ReadAllText(path), true);
            dict = json.dict;
        }
        else
        {
            dict = GameConfig.GetConfigCompeleteScene(configId);
        }

        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("[SkinConfig] Init SkinGroupConfig should has only one object.");
            }

            // Only the first top-level entry is read; its value is an object whose keys are group
            // ids and whose values hold the group data.
            Dictionary<string, QuabeRex.Utils.MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            QuabeRex.Utils.MTJSONObject tmp = enumerator.Current.Value;
            dict = tmp.dict;
            if (dict.Count > 0)
            {
                enumerator = dict.GetEnumerator();
                // These two collections are reused for every group and cleared at its start;
                // GenerateAllIndexGroups copies what it keeps into new sets, so reuse doesn't leak
                // between groups.
                List<int> index = new List<int>();
                Dictionary<int, HashSet<int>> mutex = new Dictionary<int, HashSet<int>>();
                while (enumerator.MoveNext())
                {
                    QuabeRex.Utils.MTJSONObject jsonObj = enumerator.Current.Value;
                    string id = enumerator.Current.Key;
                    SkinGroupItem groupItem = new SkinGroupItem(id);
                    index.Clear();
                    mutex.Clear();
                    // Zero indices is accepted and leaves a group with no combinations; between
                    // one and one fewer than the target count is logged, because no full
                    // combination can be built.
                    if (jsonObj["index"].count > 0 && jsonObj["index"].count < GameConfig.SKINGROUP_INIT_COUNT)
                    {
                        MTDebug.LogError("[SkinConfig] _skinIdToGroupId error index.count = " + jsonObj["index"].count +
                            ", GameConfig.SKINGROUP_INIT_COUNT = " + GameConfig.SKINGROUP_INIT_COUNT);
                    }
                    for (int j = 0; j < jsonObj["skinIds"].count; j++)
                    {
                        string skinId = jsonObj["skinIds"].Get(j).s;
                        groupItem.skinIds.Add(skinId);
                        if (_skinIdToGroupId.ContainsKey(skinId))
                        {
                            MTDebug.LogError("[SkinConfig] _skinIdToGroupId error skinId = " + skinId + ", id = " +
                                id + ", id2 = " + _skinIdToGroupId[skinId]);
                        }
                        else
                        {
                            _skinIdToGroupId.Add(skinId, id);
                        }
                    }
                    for (int j = 0; j < jsonObj["index"].count; j++)
                    {
                        // Indices go both into the local list used for combination search and into
                        // the group's own index list.
                        index.Add(jsonObj["index"].Get(j).i);
                        int p = jsonObj["index"].Get(j).i;
                        groupItem.index.Add(p);
                    }

                    // Each mutex entry is a pair [a, b] stored in both directions, so picking
                    // either value excludes the other; for example [1, 2] adds 2 to 1's set and 1
                    // to 2's.
                    for (int j = 0; j < jsonObj["mutex"].count; j++)
                    {
                        int key1 = jsonObj["mutex"].Get(j).Get(0).i;
                        int key2 = jsonObj["mutex"].Get(j).Get(1).i;
                        HashSet<int> hashset;
                        if (!mutex.TryGetValue(key1, out hashset))
                        {
                            hashset = new HashSet<int>();
                            mutex.Add(key1, hashset);
                        }
                        hashset.Add(key2);
                        if (!mutex.TryGetValue(key2, out hashset))
                        {
                            hashset = new HashSet<int>();
                            mutex.Add(key2, hashset);
                        }
                        hashset.Add(key1);
                    }
                    groupItem.GenerateAllIndexGroups(index, mutex);

                    // With more than three candidates, fewer than two combinations is logged,
                    // since random selection would then have at most one outcome.
                    if (index.Count > 3 && groupItem.AllIndexGroups.Count < 2)
                    {
                        MTDebug.LogError("[SkinConfig] Init SkinGroupConfig groupItem.AllIndexGroups.Count < 2. groupItem.id = " + groupItem.id);
                    }
                    // Dictionary.Add throws if a group id is repeated.
                    _groupItems.Add(id, groupItem);
                }
            }
            else
            {
                MTDebug.LogError("[SkinConfig] Init SkinGroupConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[SkinConfig] Init SkinGroupConfig is null");
        }

        InitSkinConfig(loadFormConfFile);
        InitSkinInfoConfig(loadFormConfFile);
    }

    /// <summary>
    /// Also rebuilds _skinInfoGroup, the reverse map from skinInfoID to the skin ids that use it.
    /// </summary>
    public void InitSkinConfig(bool loadFormConfFile = false)
    {
        _skinItems.Clear();
        _skinInfoGroup.Clear();
        string configId = "SkinConfig";
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dict = null;
        if (loadFormConfFile)
        {
            string path = GameConfig.GetEditorConfigPath(configId);
            QuabeRex.Utils.MTJSONObject json = QuabeRex.Utils.MTJSON.Deserialize(
                QuabeRex.Utils.FileUtil.ReadAllText(path), true);
            dict = json.dict;
        }
        else
        {
            dict = GameConfig.GetConfigCompeleteScene(configId);
        }

        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("[SkinConfig] Init SkinConfig should has only one object.");
            }

            Dictionary<string, QuabeRex.Utils.MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            QuabeRex.Utils.MTJSONObject tmp = enumerator.Current.Value;
            dict = tmp.dict;
            if (dict.Count > 0)
            {
                enumerator = dict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    QuabeRex.Utils.MTJSONObject jsonObj = enumerator.Current.Value;
                    string id = enumerator.Current.Key;
                    SkinItem item = new SkinItem(id);
                    for (int i = 0; i < jsonObj["objs"].count; i++)
                    {
                        item.objs.Add(jsonObj["objs"].Get(i).s);
                    }
                    // The field name in the data is "SkinInfoId" with that exact capitalisation.
                    item.skinInfoID = jsonObj["SkinInfoId"].s;

                    // A repeated skin id is logged and skipped, so the first entry wins and
                    // _skinInfoGroup gets no duplicate entry for it.
                    if (!_skinItems.ContainsKey(id))
                    {
                        _skinItems.Add(id, item);
                        if (!_skinInfoGroup.ContainsKey(item.skinInfoID))
                        {
                            _skinInfoGroup.Add(item.skinInfoID, new List<string>());
                        }
                        _skinInfoGroup[item.skinInfoID].Add(id);
                    }
                    else
                    {
                        MTDebug.LogError("[SkinConfig] Init SkinConfig id repeat. id : " + id);
                    }
                }
            }
            else
            {
                MTDebug.LogError("[SkinConfig] Init SkinConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[SkinConfig] Init SkinConfig is null");
        }
    }

    /// <summary>
    /// Entry keys in the JSON are ignored here: the skin id and index come from each object's "id"
    /// and "index" fields, defaulting to string.Empty and 0.
    /// </summary>
    public void InitSkinInfoConfig(bool loadFormConfFile = false)
    {
        _skinInfos.Clear();
        string configId = "SkinInfoConfig";
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dict = null;
        if (loadFormConfFile)
        {
            string path = GameConfig.GetEditorConfigPath(configId);
            QuabeRex.Utils.MTJSONObject json = QuabeRex.Utils.MTJSON.Deserialize(
                QuabeRex.Utils.FileUtil.ReadAllText(path), true);
            dict = json.dict;
        }
        else
        {
            dict = GameConfig.GetConfigCompeleteScene(configId);
        }

        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("[SkinConfig] Init SkinInfoConfig should has only one object.");
            }

            Dictionary<string, QuabeRex.Utils.MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            QuabeRex.Utils.MTJSONObject tmp = enumerator.Current.Value;
            dict = tmp.dict;
            if (dict.Count > 0)
            {
                enumerator = dict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    QuabeRex.Utils.MTJSONObject jsonObj = enumerator.Current.Value;
                    string skinID = jsonObj.GetString("id", string.Empty);
                    int index = jsonObj.GetInt("index", 0);

                    if (!_skinInfos.ContainsKey(skinID))
                    {
                        _skinInfos.Add(skinID, new Dictionary<int, SkinInfoItem>());
                    }

                    SkinInfoItem item = new SkinInfoItem(skinID, index);
                    item.initFree = jsonObj.GetBool("initFree", false);
                    item.unlockByVisit = jsonObj.GetInt("unlockByVisit", 0);
                    item.coinCost = jsonObj.GetInt("coin", 0);
                    item.location = jsonObj.GetString("location", string.Empty);
                    item.editorIcon = jsonObj.GetString("editorIcon", string.Empty);
                    // Joins area id and icon name with a slash, so "area1" and "lamp" give
                    // "area1/lamp", and two missing fields give "/".
                    item.icon = jsonObj.GetString("areaId", string.Empty) + "/" + jsonObj.GetString("icon", string.Empty);
                    // The array is sized to the cutscene list, so a missing or empty list leaves
                    // an empty array and CutsceneId returns string.Empty.
                    item.cutsceneIds = new string[jsonObj["cutscene"].count];
                    for (int i = 0; i < jsonObj["cutscene"].count; i++)
                    {
                        item.cutsceneIds[i] = jsonObj["cutscene"].Get(i).s;
                    }
                    item.furnitureType = jsonObj.GetString("furnitureType", string.Empty);

                    // A repeated (id, index) pair is logged and the first variant is kept.
                    if (_skinInfos[skinID].ContainsKey(index))
                    {
                        MTDebug.LogError(string.Format("skin {0} 's index {1} repeat!", skinID, index));
                    }
                    else
                    {
                        _skinInfos[skinID].Add(index, item);
                    }
                }
            }
            else
            {
                MTDebug.LogError("[SkinConfig] Init SkinInfoConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[SkinConfig] Init SkinInfoConfig is null");
        }
    }

    public void DebugInfo()
    {
        foreach (KeyValuePair<string, string>  pair in _skinIdToGroupId)
        {
        }
        foreach (KeyValuePair<string, SkinGroupItem>  pair in _groupItems)
        {
        }
        foreach (KeyValuePair<string, SkinItem> pair in _skinItems)
        {
        }
    }

}
