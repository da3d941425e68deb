/*
 * Loads character skin rules and per-map skin overrides, then picks a skin index for a character.
 * Init resets both tables and loads CharactorSkinConfig and CharactorMapSkinConfig, either from
 * editor config files or from GameConfig. GetCurrentSkinIndex checks the map override first, then
 * falls back to the first character rule whose task conditions the user meets.
 * CharactorSkinConfigItem parses one rule.
 */
using System.Text;
using System.Collections.Generic;

using UnityEngine;

using QuabeRex;
using QuabeRex.Utils;

public class CharactorSkinConfig
{
    #region 单例
    private static CharactorSkinConfig _instance = null;
    public static CharactorSkinConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorSkinConfig();
            }
            return _instance;
        }
    }
    #endregion



    /// <summary>
    /// _items groups rules by charactorId in load order, which matters because the first matching
    /// rule wins. _mapSkinConfigItems maps a MapType string to a skin index.
    /// </summary>
    private Dictionary<string, List<CharactorSkinConfigItem>> _items;
    private Dictionary<string, int> _mapSkinConfigItems;

    /// <summary>
    /// Both maps are cleared rather than replaced, so Init can run again to reload. When
    /// loadFormConfFile is true, raw JSON is read through GameConfig.GetEditorConfigPath and
    /// FileUtil instead of GetConfigCompeleteScene.
    /// </summary>
    public void Init(bool loadFormConfFile = false)
    {

        if (_items == null)
        {
            _items = new Dictionary<string, List<CharactorSkinConfigItem>>();
        }
        _items.Clear();

        if (_mapSkinConfigItems == null)
        {
            _mapSkinConfigItems = new Dictionary<string, int>();
        }
        _mapSkinConfigItems.Clear();

        InitCharactorSkinConfig(loadFormConfFile);
        InitCharactorMapSkinConfig(loadFormConfFile);
    }

    private void InitCharactorSkinConfig(bool loadFormConfFile)
    {
        string configName = "CharactorSkinConfig";
        Dictionary<string, MTJSONObject> jsonDict = null;
        if (loadFormConfFile)
        {
            string configPath = GameConfig.GetEditorConfigPath(configName);
            MTJSONObject jsonObj = MTJSON.Deserialize(FileUtil.ReadAllText(configPath), true);
            jsonDict = jsonObj.dict;
        }
        else
        {
            jsonDict = GameConfig.GetConfigCompeleteScene(configName);
        }
        if (jsonDict != null)
        {
            if (jsonDict.Count != 1)
            {
                MTDebug.LogError("[CharactorSkinConfig] Init CharactorSkinConfig should has only one object.");
            }
            // Only the first outer entry is read; an outer count other than one is logged but not
            // fatal.
            Dictionary<string, MTJSONObject>.Enumerator enumer1 = jsonDict.GetEnumerator();
            enumer1.MoveNext();
            Dictionary<string, MTJSONObject> levelDict = enumer1.Current.Value.dict;
            if (levelDict.Count > 0)
            {
                enumer1 = levelDict.GetEnumerator();
                while (enumer1.MoveNext())
                {
                    MTJSONObject data = enumer1.Current.Value;

                    CharactorSkinConfigItem item = new CharactorSkinConfigItem(data);
                    if (!this._items.ContainsKey(item.charactorId))
                    {
                        this._items.Add(item.charactorId, new List<CharactorSkinConfigItem>());
                    }
                    this._items[item.charactorId].Add(item);
                }
            }
            else
            {
                MTDebug.LogError("[CharactorSkinConfig] Init CharactorSkinConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[CharactorSkinConfig] Init CharactorSkinConfig is null");
        }
    }

    private void InitCharactorMapSkinConfig(bool loadFormConfFile)
    {
        string configName = "CharactorMapSkinConfig";
        Dictionary<string, MTJSONObject> jsonDict = null;
        if (loadFormConfFile)
        {
            string configPath = GameConfig.GetEditorConfigPath(configName);
            MTJSONObject jsonObj = MTJSON.Deserialize(FileUtil.ReadAllText(configPath), true);
            jsonDict = jsonObj.dict;
        }
        else
        {
            jsonDict = GameConfig.GetConfigCompeleteScene(configName);
        }
        if (jsonDict != null)
        {
            if (jsonDict.Count != 1)
            {
                MTDebug.LogError("[CharactorSkinConfig] Init CharactorMapSkinConfig should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumer1 = jsonDict.GetEnumerator();
            enumer1.MoveNext();
            Dictionary<string, MTJSONObject> levelDict = enumer1.Current.Value.dict;
            if (levelDict.Count > 0)
            {
                enumer1 = levelDict.GetEnumerator();
                while (enumer1.MoveNext())
                {
                    string mapType = enumer1.Current.Key;
                    MTJSONObject data = enumer1.Current.Value;

                    // The override key comes from the entry's MapType field, not from the entry
                    // key. A missing MapType gives an empty-string key, and a repeated MapType
                    // makes Add throw.
                    string mapTypeValue = data.GetString("MapType", string.Empty);
                    int skinIndex = data.GetInt("SkinIndex", 0);

                    this._mapSkinConfigItems.Add(mapTypeValue, skinIndex);
                }
            }
            else
            {
                MTDebug.LogError("[CharactorSkinConfig] Init CharactorMapSkinConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[CharactorSkinConfig] Init CharactorMapSkinConfig is null");
        }
    }

    /// <summary>
    /// Returns 0 when the maps are uninitialised, when the character has no rules, or when no rule
    /// matches. Example: if the current map has an override, it wins outright; otherwise, with
    /// rules [skin 2, skin 1], skin 2 is returned if IsAllActive accepts its tasks, and only then
    /// is skin 1 tried.
    /// </summary>
    public int GetCurrentSkinIndex(string charactorId, UserModel user)
    {
        if (_mapSkinConfigItems == null || _items == null)
        {
            MTDebug.LogError("角色皮肤配置未初始化！");
            return 0;
        }

        //（1）首先根据地图ID找到对应要切换的角色皮肤ID
        if(_mapSkinConfigItems.ContainsKey(user.CurrentMap.ToString()))
        {
            return _mapSkinConfigItems[user.CurrentMap.ToString()];
        }

        //（2）没有找到角色皮肤ID的，根据顺序判断是否需要切换角色皮肤
        if (!_items.ContainsKey(charactorId))
        {
            return 0;
        }

        // Rules are tried in load order, so an earlier rule takes priority over a later one for
        // the same character.
        for (int i = 0; i < _items[charactorId].Count; i++)
        {
            CharactorSkinConfigItem item = _items[charactorId][i];
            if (user.IsAllActive(item.activeTask,item.unActiveTask))
            {
                return item.skinIndex;
            }
        }
        return 0;
    }


}

public class CharactorSkinConfigItem
{
    //以下为配置字段
    public string charactorId;
    public int skinIndex;
    public List<string> activeTask;
    public List<string> unActiveTask;
    /// <summary>
    /// A missing charactorId or skinIndex falls back to an empty string or 0. active and unactive
    /// are read only when they are JSON lists, and empty strings in them are skipped. Both lists
    /// are later passed to UserModel.IsAllActive.
    /// </summary>
    public CharactorSkinConfigItem(MTJSONObject data)
    {
        this.charactorId = data.GetString("charactorId",string.Empty);
        this.skinIndex = data.GetInt("skinIndex", 0);

        this.activeTask = new List<string>();
        this.unActiveTask = new List<string>();

        MTJSONObject activeJson = data.Get("active");
        if (activeJson!=null && activeJson.isList)
        {
            List<MTJSONObject> list = activeJson.list;
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i].s))
                {
                    this.activeTask.Add(list[i].s);
                }
            }
        }

        MTJSONObject unactiveJson = data.Get("unactive");
        if (unactiveJson != null && unactiveJson.isList)
        {
            List<MTJSONObject> list = unactiveJson.list;
            for (int i = 0; i < list.Count; i++)
            {
                if (!string.IsNullOrEmpty(list[i].s))
                {
                    this.unActiveTask.Add(list[i].s);
                }
            }
        }
    }
}
