/*
 * Queues ResourceItems and downloads them through WWW, one at a time, polling progress in Update.
 * Each finished item is decoded by its type, decrypted with XXTEA when flagged, and cached by
 * name. ItemLoadComplete fires after each item, and AllLoadComplete fires once the queue drains.
 * Callers queue with LoadResources or LoadConfigs, then read the results with the Get methods,
 * which can also evict them. Configs are encrypted JSON files under the streaming-assets folder,
 * with the folder chosen by the game group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MTXxtea;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The name is the cache key, the type selects how the download is decoded and which cache stores
/// it, and isEncrypted asks for XXTEA decryption before decoding.
/// </summary>
public class ResourceItem
{
    public string name;
    public ResourceType type;
    public string url;
    public bool isEncrypted;

    public ResourceItem(string name, ResourceType type, string url, bool isEncrypted = false)
    {
        this.name = name;
        this.type = type;
        this.url = url;
        this.isEncrypted = isEncrypted;
    }
}

public class ResourceManagerSingleton : Singleton<ResourceManagerSingleton>
{
    public delegate void OnItemLoadComplete(ResourceItem item);     //资源加载每项完成的事件类型
    public delegate void OnAllLoadComplete();            //资源加载全部完成的事件类型

    //资源加载每项完成的事件
    public event OnItemLoadComplete ItemLoadComplete;

    //资源加载全部完成的事件
    public event OnAllLoadComplete AllLoadComplete;

    /// <summary>
    /// A limit of 1 means items download strictly one after another in queue order.
    /// </summary>
    const int MAX_CONNECTIONS = 1;

    const string _key = "YOUR_XXTEA_KEY";

    string _streamingAssetsURL;     //只读文件夹的URL

    //保存所有资源
    Dictionary<string, string> _texts = new Dictionary<string, string>();
    /// <summary>
    /// Each cache is keyed by item name alone, so two items of the same type and name share one
    /// slot even when their URLs differ.
    /// </summary>
    Dictionary<string, MTJSONObject> _jsons = new Dictionary<string, MTJSONObject>();
    Dictionary<string, byte[]> _bins = new Dictionary<string, byte[]>();
    Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();
    Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();


    //保存需要加载的资源
    List<ResourceItem> _waitingItems = new List<ResourceItem>();
    /// <summary>
    /// These lists run in parallel: _loaders[i] is the WWW fetching _loadingItems[i], so they must
    /// always be added to and removed from together.
    /// </summary>
    List<ResourceItem> _loadingItems = new List<ResourceItem>(MAX_CONNECTIONS);
    List<WWW> _loaders = new List<WWW>(MAX_CONNECTIONS);

    //只读文件夹的URL
    public string streamingAssetsURL
    {
        get 
        { 
            return _streamingAssetsURL; 
        }
    }

    void Awake()
    {
        // This prefix is built in Awake; LoadConfigs builds its URLs from it.
        _streamingAssetsURL = Application.streamingAssetsPath + "/";
    }

    void Update()
    {
        //填充加载列表
        FillLoadingItems();

        // Because FillLoadingItems has just run, this is empty only when nothing is queued either,
        // so an idle manager does no work.
        if (_loadingItems.Count > 0)//正在加载中
        {
            for (int i = 0; i < _loadingItems.Count; i++)
            {
                WWW www = _loaders[i];
                if (www.isDone)//每项加载完成
                {
                    ResourceItem item = _loadingItems[i];

                    _loadingItems.RemoveAt(i);
                    _loaders.RemoveAt(i);
                    // Stepping back keeps the index on the entry that shifted into slot i after
                    // both removals.
                    i--;

                    // A download with an error caches nothing, but ItemLoadComplete below still
                    // fires for it.
                    if (!string.IsNullOrEmpty(www.error))//下载出现错误
                    {
                    }
                    else
                    {
                        //根据资源类型，设置相应的资源，并缓存
                        switch (item.type)
                        {
                            case ResourceType.Text:
                                string text = null;
                                if (item.isEncrypted)
                                {
                                    text = MTXXTea.DecryptToString(www.bytes, _key);
                                }
                                else
                                {
                                    text = www.text;
                                }
                                // Loading the same name twice without removing the first copy
                                // replaces the cached copy with the newer one.
                                _texts[item.name] = text;
                                break;
                            case ResourceType.Json:
                                MTJSONObject json = null;
                                if (item.isEncrypted)
                                {
                                    json = MTJSON.Deserialize(MTXXTea.DecryptToString(www.bytes, _key), true);
                                }
                                else
                                {
                                    json = MTJSON.Deserialize(www.text, true);
                                }
                                _jsons[item.name] = json;
                                break;
                            case ResourceType.Bin:
                                byte[] bytes = null;
                                if (item.isEncrypted)
                                {
                                    bytes = MTXXTea.Decrypt(www.bytes, _key);
                                }
                                else
                                {
                                    bytes = www.bytes;
                                }
                                _bins[item.name] = bytes;
                                break;
                            case ResourceType.Texture:
                                _textures.Add(item.name, www.texture);
                                break;
                        }
                    }

                    // This fires after caching, so a handler can already fetch the item through
                    // the matching Get method.
                    if (ItemLoadComplete != null)//触发 每项资源加载完成 的事件
                    {
                        ItemLoadComplete(item);
                    }
                }
            }

            // Refilling here starts the next download in the same frame instead of waiting for the
            // next Update.
            if (_loadingItems.Count < MAX_CONNECTIONS)//空闲资源条目
            {
                if (_waitingItems.Count > 0)//存在等待项目，则补充到加载队列
                {
                    FillLoadingItems();
                }
                else//检查所有资源是否加载完成
                {
                    // This is reached only in the frame the last item finishes with the queue
                    // empty. On the following frames _loadingItems is empty, so the outer block is
                    // skipped and AllLoadComplete does not fire again until new items are loaded.
                    if (_loadingItems.Count == 0)
                    {
                        if (AllLoadComplete != null)//触发加载完成的事件
                        {
                            AllLoadComplete();
                        }
                    }
                }
            }
        }

    }

    //用等待项目填充加载列表
    void FillLoadingItems()
    {
        if (_loadingItems.Count < MAX_CONNECTIONS && _waitingItems.Count > 0)
        {
            // The count is min(free slots, waiting items); for example, with the limit 1, nothing
            // loading and 4 waiting, it takes 1 item from the front of the queue.
            for (int i = Mathf.Min(MAX_CONNECTIONS - _loadingItems.Count, _waitingItems.Count); i > 0; i--)
            {
                ResourceItem item = _waitingItems[0];
                _loadingItems.Add(item);
                _loaders.Add(new WWW(item.url));
                _waitingItems.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// This only queues the items; their downloads start on the next Update, in the order given.
    /// </summary>
    public void LoadResources(params ResourceItem[] resources)
    {
        for (int i = 0; i < resources.Length; i++)
        {
            _waitingItems.Add(resources[i]);
        }
    }



    //某资源是否已经加载完成
    public bool IsResourceLoaded(string name, ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Text:
                return _texts.ContainsKey(name);
            case ResourceType.Json:
                return _jsons.ContainsKey(name);
            case ResourceType.Bin:
                return _bins.ContainsKey(name);
            case ResourceType.Texture:
                return _textures.ContainsKey(name);
            case ResourceType.Prefab:
                return _prefabs.ContainsKey(name);
            default:
                return false;
        }
    }

    /// <summary>
    /// This returns null when nothing is cached under the name. With remove set, the entry is
    /// evicted, so a later call returns null unless the item is loaded again; the other Get methods
    /// follow the same pattern.
    /// </summary>
    public string GetText(string name, bool remove = false)
    {
        string text = null;
        if (IsResourceLoaded(name, ResourceType.Text))
        {
            text = _texts[name];
            if (remove)
            {
                _texts.Remove(name);
            }
        }
        return text;
    }

    public MTJSONObject GetJson(string name, bool remove = false)
    {
        MTJSONObject jsonObj = null;
        if (IsResourceLoaded(name, ResourceType.Json))
        {
            jsonObj = _jsons[name];
            if (remove)
            {
                _jsons.Remove(name);
            }
        }
        return jsonObj;
    }

    public byte[] GetBytes(string name, bool remove = false)
    {
        byte[] bytes = null;
        if (IsResourceLoaded(name, ResourceType.Bin))
        {
            bytes = _bins[name];
            if (remove)
            {
                _bins.Remove(name);
            }
        }
        return bytes;
    }

    public Texture2D GetTexture(string name, bool remove = false)
    {
        Texture2D tex = null;
        if (IsResourceLoaded(name, ResourceType.Texture))
        {
            tex = _textures[name];
            if (remove)
            {
                _textures.Remove(name);
            }
        }
        return tex;
    }

    public GameObject GetPrefab(string name, bool remove = false)
    {
        GameObject go = null;
        if (IsResourceLoaded(name, ResourceType.Prefab))
        {
            go = _prefabs[name];
            if (remove)
            {
                _prefabs.Remove(name);
            }
        }
        return go;
    }

    public void LoadConfigs(params string[] names)
    {
        // A group ID of 2 gives "config2/levels.conf" for the name "levels", while 0 or below
        // keeps the plain "config" folder; every config is queued as encrypted JSON.
        string dir = "config";
        if (GameConfig.Instance.groupID > 0)
        {
            dir += GameConfig.Instance.groupID;
        }

        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            string url = _streamingAssetsURL + dir + "/" + name + ".conf";
            LoadResources(new ResourceItem(name, ResourceType.Json, url, true));
        }
    }

    public bool IsConfigLoaded(string name)
    {
        return IsResourceLoaded(name, ResourceType.Json);
    }

    /// <summary>
    /// Unlike GetJson, this evicts by default, so a second GetConfig for the same name returns null
    /// unless remove is false.
    /// </summary>
    public MTJSONObject GetConfig(string name, bool remove = true)
    {
        return GetJson(name, remove);
    }
}
