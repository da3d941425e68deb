using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using QuabeRex;
using Object = UnityEngine.Object;

/// <summary>
/// The game's downloadable assets. Bundle assets (paths that start with "Assets/") are read
/// from the bundle content shipped under Resources: "Assets/Art/X.prefab" is Resources "Art/X".
/// The asset list of a policy (StreamingAssets/AssetBundles/POLICY/assets.txt, one "name bytes"
/// a line; raw assets in StreamingAssets/AssetBundles/raw/assets.txt) names what may be
/// downloaded: an entry whose file is neither shipped there nor saved in localAssetsPath is
/// missing, and its download is fetched from the assets server into localAssetsPath. Names
/// that the list does not hold have nothing to fetch and are never missing.
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
    public const string DownloadMissingAssetStart = "AssetBundleManager.DownloadMissingAssetStart";
    public const string DownloadMissingAssetComplete = "AssetBundleManager.DownloadMissingAssetComplete";
    public const string DownloadMissingAssetFailed = "AssetBundleManager.DownloadMissingAssetFailed";
    public const string DownloadMissingAssetsStart = "AssetBundleManager.DownloadMissingAssetsStart";
    public const string DownloadMissingAssetsProgress = "AssetBundleManager.DownloadMissingAssetsProgress";
    public const string DownloadMissingAssetsComplete = "AssetBundleManager.DownloadMissingAssetsComplete";
    public const string DownloadMissingAssetsFailed = "AssetBundleManager.DownloadMissingAssetsFailed";
    public const string DownloadMissingAssetsStopped = "AssetBundleManager.DownloadMissingAssetsStopped";

    private const string BUNDLE_PATH_PREFIX = "Assets/";
    private const string RAW_FOLDER = "raw";
    private const string ASSET_LIST_FILE = "assets.txt";

    /// <summary>Most downloads at a time.</summary>
    public int maxAssetDownloaders = 1;
    /// <summary>Cheat switch: while set, no download starts.</summary>
    public bool stopDownloadForCheat;

    private string _policyName = string.Empty;
    private string _localAssetsPath = string.Empty;
    private string _serverAssetsUrl = string.Empty;
    private readonly Dictionary<string, AssetInfo> _bundles = new Dictionary<string, AssetInfo>();
    private readonly Dictionary<string, AssetInfo> _rawAssets = new Dictionary<string, AssetInfo>();
    private readonly List<AssetInfo> _queue = new List<AssetInfo>();
    private readonly HashSet<AssetInfo> _downloading = new HashSet<AssetInfo>();
    private readonly Dictionary<string, List<Object>> _loadedByTag = new Dictionary<string, List<Object>>();
    private bool _isDownloading;

    public string policyName
    {
        get { return _policyName; }
    }

    /// <summary>Folder that downloaded assets are saved in.</summary>
    public string localAssetsPath
    {
        get { return _localAssetsPath; }
    }

    public bool isDownloadingMissingAssets
    {
        get { return _isDownloading; }
    }

    /// <summary>
    /// Reads the asset lists of policy; onComplete gets 0 when done. localFolder is the folder
    /// under persistentDataPath that downloads go to; onProgress, if given, gets 1 at the end.
    /// </summary>
    public void Init(string localFolder, string policy, string serverAssetsUrl, Action<float> onProgress, Action<int> onComplete)
    {
        _policyName = policy;
        _serverAssetsUrl = serverAssetsUrl.EndsWith("/") ? serverAssetsUrl : serverAssetsUrl + "/";
        _localAssetsPath = Path.Combine(Application.persistentDataPath, localFolder);
        Directory.CreateDirectory(_localAssetsPath);
        ReadAssetList(_bundles, policy);
        ReadAssetList(_rawAssets, RAW_FOLDER);
        if (onProgress != null)
        {
            onProgress(1f);
        }
        if (onComplete != null)
        {
            onComplete(0);
        }
    }

    private void ReadAssetList(Dictionary<string, AssetInfo> infos, string folder)
    {
        infos.Clear();
        string shippedFolder = Path.Combine(Path.Combine(Application.streamingAssetsPath, "AssetBundles"), folder);
        string listFile = Path.Combine(shippedFolder, ASSET_LIST_FILE);
        if (!File.Exists(listFile))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(listFile))
        {
            string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            AssetInfo info = new AssetInfo();
            info.name = parts[0];
            int bytes;
            info.bytesTotal = parts.Length > 1 && int.TryParse(parts[1], out bytes) ? bytes : 0;
            string shipped = Path.Combine(shippedFolder, info.name);
            info.localFile = File.Exists(shipped) ? shipped : Path.Combine(_localAssetsPath, info.name);
            info.bytesDownloaded = info.exists ? info.bytesTotal : 0;
            infos[info.name] = info;
        }
    }

    private Dictionary<string, AssetInfo> Infos(bool isBundle)
    {
        return isBundle ? _bundles : _rawAssets;
    }

    public bool HasAssetInfo(bool isBundle, string name)
    {
        return name != null && Infos(isBundle).ContainsKey(name);
    }

    public AssetInfo GetAssetInfo(bool isBundle, string name)
    {
        AssetInfo info;
        return name != null && Infos(isBundle).TryGetValue(name, out info) ? info : null;
    }

    /// <summary>True if any of names is listed and not on this device.</summary>
    public bool HasMissingAssets(bool isBundle, params string[] names)
    {
        if (names == null)
        {
            return false;
        }
        foreach (string name in names)
        {
            AssetInfo info = GetAssetInfo(isBundle, name);
            if (info != null && !info.exists)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Queues the missing ones of names and starts downloading.</summary>
    public void DownloadMissingAssets(bool isBundle, params string[] names)
    {
        if (names == null)
        {
            return;
        }
        foreach (string name in names)
        {
            AssetInfo info = GetAssetInfo(isBundle, name);
            if (info != null && !info.exists && !_queue.Contains(info) && !_downloading.Contains(info))
            {
                _queue.Add(info);
            }
        }
        StartDownloadMissingAssets(true);
    }

    /// <summary>Moves the queued ones of names to the front of the queue.</summary>
    public void SetMissingAssetsHighestPriority(bool isBundle, params string[] names)
    {
        if (names == null)
        {
            return;
        }
        for (int i = names.Length - 1; i >= 0; i--)
        {
            AssetInfo info = GetAssetInfo(isBundle, names[i]);
            if (info != null && _queue.Remove(info))
            {
                _queue.Insert(0, info);
            }
        }
    }

    public void StartDownloadMissingAssets(bool notify)
    {
        if (_isDownloading || stopDownloadForCheat || _queue.Count == 0)
        {
            return;
        }
        _isDownloading = true;
        if (notify)
        {
            EventManager.ExecuteEvent<bool>(DownloadMissingAssetsStart, true);
        }
        NextDownloads();
    }

    public void StopDownloadMissingAssets(bool notify = true)
    {
        if (!_isDownloading)
        {
            return;
        }
        _isDownloading = false;
        StopAllCoroutines();
        foreach (AssetInfo info in _downloading)
        {
            _queue.Insert(0, info);
        }
        _downloading.Clear();
        if (notify)
        {
            EventManager.ExecuteEvent<bool>(DownloadMissingAssetsStopped, false);
        }
    }

    public bool IsMissingAssetsDownloadComplete()
    {
        return _queue.Count == 0 && _downloading.Count == 0;
    }

    public int GetMissingAssetsBytesTotal()
    {
        int total = 0;
        foreach (AssetInfo info in _queue)
        {
            total += info.bytesTotal;
        }
        foreach (AssetInfo info in _downloading)
        {
            total += info.bytesTotal;
        }
        return total;
    }

    public int GetMissingAssetsBytesDownloaded()
    {
        int done = 0;
        foreach (AssetInfo info in _downloading)
        {
            done += info.bytesDownloaded;
        }
        return done;
    }

    /// <summary>The bundles of the policy's asset list.</summary>
    public HashSet<string> GetPackedABNames()
    {
        return new HashSet<string>(_bundles.Keys);
    }

    private void NextDownloads()
    {
        while (_isDownloading && _queue.Count > 0 && _downloading.Count < Math.Max(1, maxAssetDownloaders))
        {
            AssetInfo info = _queue[0];
            _queue.RemoveAt(0);
            _downloading.Add(info);
            EventManager.ExecuteEvent<AssetInfo>(DownloadMissingAssetStart, info);
            StartCoroutine(new AssetDownloader(info, _serverAssetsUrl + info.name).Download(OnDownloadEnd));
        }
    }

    private void OnDownloadEnd(AssetInfo info, AssetDownloader.ErrorType? error, string message)
    {
        _downloading.Remove(info);
        if (error.HasValue)
        {
            // The asset goes back to the queue; downloading stops until it is started again.
            _queue.Insert(0, info);
            _isDownloading = false;
            StopAllCoroutines();
            foreach (AssetInfo other in _downloading)
            {
                _queue.Insert(0, other);
            }
            _downloading.Clear();
            EventManager.ExecuteEvent<AssetDownloader.ErrorType, AssetInfo, string>(DownloadMissingAssetFailed, error.Value, info, message);
            EventManager.ExecuteEvent<AssetDownloader.ErrorType>(DownloadMissingAssetsFailed, error.Value);
            return;
        }
        EventManager.ExecuteEvent<AssetInfo>(DownloadMissingAssetComplete, info);
        int total = GetMissingAssetsBytesTotal();
        EventManager.ExecuteEvent<float, int>(DownloadMissingAssetsProgress, total > 0 ? (float)GetMissingAssetsBytesDownloaded() / total : 1f, total);
        if (IsMissingAssetsDownloadComplete())
        {
            _isDownloading = false;
            EventManager.ExecuteEvent<bool>(DownloadMissingAssetsComplete, true);
        }
        else
        {
            NextDownloads();
        }
    }

    /// <summary>Whether path is a bundle asset that the shipped bundle content holds.</summary>
    public bool IsAssetInBundle(string path)
    {
        return IsBundlePath(path) && Resources.Load<Object>(ResourcesPath(path)) != null;
    }

    /// <summary>The asset at path (a bundle path or a Resources path), kept under tag until UnloadAssetsByTag; null when missing.</summary>
    public T LoadAsset<T>(string path, string tag = null) where T : Object
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        T asset = Resources.Load<T>(IsBundlePath(path) ? ResourcesPath(path) : path);
        if (asset != null)
        {
            Keep(tag ?? path, asset);
        }
        return asset;
    }

    public void LoadAssetAsync<T>(string path, Action<T> onLoaded) where T : Object
    {
        StartCoroutine(LoadAssetRoutine(path, onLoaded));
    }

    private IEnumerator LoadAssetRoutine<T>(string path, Action<T> onLoaded) where T : Object
    {
        ResourceRequest request = Resources.LoadAsync<T>(IsBundlePath(path) ? ResourcesPath(path) : path);
        yield return request;
        T asset = request.asset as T;
        if (asset != null)
        {
            Keep(path, asset);
        }
        if (onLoaded != null)
        {
            onLoaded(asset);
        }
    }

    private void Keep(string tag, Object asset)
    {
        List<Object> assets;
        if (!_loadedByTag.TryGetValue(tag, out assets))
        {
            assets = new List<Object>();
            _loadedByTag[tag] = assets;
        }
        if (!assets.Contains(asset))
        {
            assets.Add(asset);
        }
    }

    /// <summary>Forgets the assets loaded under tag; unloadAll also unloads those no object uses.</summary>
    public void UnloadAssetsByTag(string tag, bool unloadAll = false)
    {
        if (tag != null && _loadedByTag.Remove(tag) && unloadAll)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Closes a bundle. Bundle content is read from Resources and no bundle is held open, so only
    /// unloadAllLoadedObjects has an effect: it unloads the assets no object uses.
    /// </summary>
    public void UnloadBundle(string name, bool unloadAllLoadedObjects)
    {
        if (unloadAllLoadedObjects)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    private static bool IsBundlePath(string path)
    {
        return path != null && path.StartsWith(BUNDLE_PATH_PREFIX, StringComparison.OrdinalIgnoreCase);
    }

    private static string ResourcesPath(string bundlePath)
    {
        string path = bundlePath.Substring(BUNDLE_PATH_PREFIX.Length);
        string ext = Path.GetExtension(path);
        return string.IsNullOrEmpty(ext) ? path : path.Substring(0, path.Length - ext.Length);
    }
}
