/*
 * Loads every map point's settings from a JSON config into MapPointItem objects keyed by point id,
 * and answers whether a point is unlocked or in boss state for a user. Each answer is computed
 * once per key and cached. Both caches are emptied when the user's task property changes, and the
 * unlock cache is also emptied when purchase records update. Init fills the item table and binds
 * those handlers, so it must run before lookups, and access goes through the lazily created
 * Current instance.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class MapPointConfig
{
    private static MapPointConfig _instance;

    private Dictionary<string, MapPointItem> _items = new Dictionary<string, MapPointItem>();

    /// <summary>
    /// Cached ItemIsActive results per point id, filled on first query and cleared by
    /// OnUserTaskChanged, OnUserPurchaseRecordChanged and Init.
    /// </summary>
    private Dictionary<string, bool> _itemsIsActive = new Dictionary<string, bool>();

    /// <summary>
    /// Cached ItemIsBoss results; purchases do not feed into them, so only task changes and Init
    /// clear this cache.
    /// </summary>
    private Dictionary<string, bool> _itemsIsBoss = new Dictionary<string, bool>();

    private MapPointConfig()
    {
    }

    public static MapPointConfig Current
    {
        get
        {
            if(_instance == null)
            {
                _instance = new MapPointConfig();
            }
            return _instance;
        }
    }

    public Dictionary<string, MapPointItem> Items
    {
        get
        {
            return _items;
        }
    }

    /// <summary>
    /// A missing key logs an error and returns null.
    /// </summary>
    public MapPointItem GetItem(string key)
    {
        if(_items.ContainsKey(key))
        {
            return _items[key];
        }
        else
        {
            MTDebug.LogError("[MapPointConfig] GetItem not found key = " + key);
        }
        return null;
    }

	/// <summary>
	/// A point is unlocked when the user's task state satisfies its active and unactive task groups
	/// and, if an iap key is set, that key has been purchased; an empty key needs no purchase.
	/// Unknown keys return false and are not cached. A cached value is returned on later calls
	/// whatever user is passed, until a clear.
	/// </summary>
	public bool ItemIsActive(string key, UserModel user)
	{
        bool isActive = false;
        MapPointItem item = null;
        if(_items.TryGetValue(key, out item) && !_itemsIsActive.TryGetValue(key, out isActive))
        {
            isActive = (
                user.IsActive(item.activeTasks, item.unactiveTasks)
                && (string.IsNullOrEmpty(item.activePurchasedIapKey) || user.HasPurchasedIAPKey(item.activePurchasedIapKey))
            );
            _itemsIsActive.Add(key, isActive);
        }
        return isActive;
	}

	/// <summary>
	/// With an empty bossStart list the point is never a boss and the user is not consulted;
	/// otherwise the user's task state over bossStart and bossEnd decides. The result is cached
	/// like ItemIsActive.
	/// </summary>
	public bool ItemIsBoss(string key, UserModel user)
	{
        bool isBoss = false;
        MapPointItem item = null;
        if(_items.TryGetValue(key, out item) && !_itemsIsBoss.TryGetValue(key, out isBoss))
        {
            if(item.bossStart.Count == 0)
            {
                isBoss = false;
            }
            else
            {
                isBoss = user.IsActive(item.bossStart, item.bossEnd);
            }
            _itemsIsBoss.Add(key, isBoss);
        }
        return isBoss;
	}

    private void OnUserTaskChanged(object value)
    {
        _itemsIsActive.Clear();
        _itemsIsBoss.Clear();
    }

    private void OnUserPurchaseRecordChanged(bool isServerOverride)
    {
        _itemsIsActive.Clear();
    }

	/// <summary>
	/// With isFromConf the editor config file is read directly; otherwise the scene config from
	/// GameConfig is used. All items and caches are rebuilt from scratch, so a second call replaces
	/// everything.
	/// </summary>
	public void Init(bool isFromConf = false)
	{
        _items.Clear();
        _itemsIsActive.Clear();
        _itemsIsBoss.Clear();
        // The handlers are removed here and added back at the end, so repeated Init calls do not
        // stack them.
        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
        EventManager.UnregisterEvent<bool>(PurchaseRecord.PurchaseRecordUpdateEvent, OnUserPurchaseRecordChanged);

        Dictionary<string, MTJSONObject> jsonRoot = null;

        string type = "MapPointConfig";

        if(isFromConf)
        {
            var filePath = GameConfig.GetEditorConfigPath(type);
            var json = MTJSON.Deserialize(FileUtil.ReadAllText(filePath), true);
            jsonRoot = json.dict;
        }
        else
        {
            jsonRoot = GameConfig.GetConfigCompeleteScene(type);
        }

        if(jsonRoot != null)
        {
            // Only the first entry of the root object is read; its value holds one object per
            // point id.
            if(jsonRoot.Count != 1)
            {
                MTDebug.LogError("[MapPointConfig] Init Config should has only one object.");
            }
            var rootEnumerator = jsonRoot.GetEnumerator();
            rootEnumerator.MoveNext();
            var itemsJson = rootEnumerator.Current.Value.dict;
            if(itemsJson.Count > 0)
            {
                var itemsEnumerator = itemsJson.GetEnumerator();
                while(itemsEnumerator.MoveNext())
                {
                    var itemKey = itemsEnumerator.Current.Key;
                    var itemJson = itemsEnumerator.Current.Value;

                    MapPointItem item = new MapPointItem(itemKey);

                    //active json data list
                    for(int i = 0; i < itemJson["active"].count; ++i)
                    {
                        // Each active entry becomes one task group. A nested list keeps all its
                        // strings, and a single string becomes a one-element group. Example: ["a",
                        // ["b", "c"]] yields [[a], [b, c]].
                        if(itemJson["active"].Get(i).isList)
                        {
                            List<string> keyList = new List<string>();
                            var listEnumerator = itemJson["active"].Get(i).list.GetEnumerator();
                            while(listEnumerator.MoveNext())
                            {
                                keyList.Add(listEnumerator.Current.s);
                            }
                            item.activeTasks.Add(keyList);
                        }
                        else
                        {
                            List<string> keyList = new List<string>();
                            keyList.Add(itemJson["active"].Get(i).s);
                            item.activeTasks.Add(keyList);
                        }
                    }
                    //unactive json data list
                    for(int i = 0; i < itemJson["unactive"].count; ++i)
                    {
                        // Same grouping rule as active.
                        if(itemJson["unactive"].Get(i).isList)
                        {
                            List<string> keyList = new List<string>();
                            var listEnumerator = itemJson["unactive"].Get(i).list.GetEnumerator();
                            while(listEnumerator.MoveNext())
                            {
                                keyList.Add(listEnumerator.Current.s);
                            }
                            item.unactiveTasks.Add(keyList);
                        }
                        else
                        {
                            List<string> keyList = new List<string>();
                            keyList.Add(itemJson["unactive"].Get(i).s);
                            item.unactiveTasks.Add(keyList);
                        }
                    }

                    item.order = itemJson.GetInt("order");
                    item.boss = itemJson.GetBool("boss");

                    item.type = itemJson.GetInt("type");
                    for(int i = 0; i < itemJson["mutexPoints"].count; i++)
                    {
                        item.mutexPoints.Add(itemJson["mutexPoints"].Get(i).s);
                    }
                    for(int i = 0; i < itemJson["bossStart"].count; i++)
                    {
                        item.bossStart.Add(itemJson["bossStart"].Get(i).s);
                    }
                    for(int i = 0; i < itemJson["bossEnd"].count; i++)
                    {
                        item.bossEnd.Add(itemJson["bossEnd"].Get(i).s);
                    }
                    for(int i = 0; i < itemJson["cutscene"].count; i++)
                    {
                        string cutscene = itemJson["cutscene"].Get(i).s;
                        // Paths containing AbResources get .prefab appended when it is missing, so
                        // AbResources/x becomes AbResources/x.prefab; other ids are kept as
                        // written.
                        if (cutscene.Contains("AbResources") && !cutscene.EndsWith(".prefab"))
                        {
                            cutscene = cutscene + ".prefab";
                        }
                        item.CutsceneIds.Add(cutscene);
                    }

                    for(int i = 0; i < itemJson["sAction"].count; i++)
                    {
                        item.sActions.Add(itemJson["sAction"].Get(i).s);
                    }
                    for(int i = 0; i < itemJson["mActions"].count; i++)
                    {
                        item.mActions.Add(itemJson["mActions"].Get(i).s);
                    }
                    // Defaults to 0 when absent, in which case MapPoint plays no mAction.
                    item.mMaxCount = itemJson.GetInt("mMaxCount", 0);

                    // Active and unactive groups are expected in equal numbers; a mismatch is only
                    // logged, and the item is still added.
                    if(item.activeTasks.Count != item.unactiveTasks.Count)
                    {
                        MTDebug.LogError("[MapPointConfig] Init item.activeTasks.Count != item.unactiveTasks.Count. item = " + item.ToString());
                    }

                    string activeActivityStr = itemJson.GetString("activeActivity", string.Empty);
                    // Enum.IsDefined matches exact member names, so an empty, misspelled or
                    // differently cased value leaves the point as Undefined.
                    if(System.Enum.IsDefined(typeof(ActivityType), activeActivityStr))
                    {
                        item.activeActivity = (ActivityType)System.Enum.Parse(typeof(ActivityType), activeActivityStr);
                    }
                    else
                    {
                        item.activeActivity = ActivityType.Undefined;
                    }

                    string unActiveActivityStr = itemJson.GetString("unActiveActivity", string.Empty);
                    if(System.Enum.IsDefined(typeof(ActivityType), unActiveActivityStr))
                    {
                        item.unActiveActivity = (ActivityType)System.Enum.Parse(typeof(ActivityType), unActiveActivityStr);
                    }
                    else
                    {
                        item.unActiveActivity = ActivityType.Undefined;
                    }

                    // Empty means the point needs no purchase.
                    item.activePurchasedIapKey = itemJson.GetString("iap", string.Empty);

                    _items.Add(itemKey, item);
                }
            }
            else
            {
                MTDebug.LogError("[MapPointConfig] Init Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[MapPointConfig] Init Config is null");
        }

        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
        EventManager.RegisterEvent<bool>(PurchaseRecord.PurchaseRecordUpdateEvent, OnUserPurchaseRecordChanged);
	}

	public void DebugInfo()
	{
        foreach(var kvp in _items)
        {
            MTDebug.Log(kvp.Value.ToString());
        }
	}
}
