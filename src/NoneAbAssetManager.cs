/*
 * Downloads named assets from a server base URL into a folder under the persistent data path,
 * skipping names already on disk or already being fetched. Init must run first so the URL and
 * local folder are set. Each fetch runs as a coroutine that writes the bytes, reports the result
 * to the tracker and raises a completion event. Failed fetches are queued, and Update resends the
 * queue once its timer runs out. StopDownloadMissingAssets makes pending coroutines drop their
 * results.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Utils;

public class NoneAbAssetManager : Singleton<NoneAbAssetManager>
{
    public const string EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE = "NoneAbAssetManager.DownloadMissingAssetComplete";

    /// <summary>
    /// Seconds between retry rounds, counted down in Update.
    /// </summary>
    private const float RETRY_DOWN_TIME = 180;

    private string _serverAssetsUrl;
    public string serverAssetsUrl
    {
        get { return _serverAssetsUrl; }
        // Null or empty values are ignored and the previous URL is kept. A trailing slash is added
        // so that the base URL followed by a name forms a path, e.g. "assets" becomes "assets/".
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (!value.EndsWith("/"))
                {
                    value += "/";
                }
                if (_serverAssetsUrl != value)
                {
                    _serverAssetsUrl = value;
                }
            }
        }
    }
    private string _localAssetsPath;

    /// <summary>
    /// Names with a coroutine in progress, used to avoid starting the same download twice.
    /// </summary>
    private HashSet<string> _downloadingAssets = new HashSet<string>();
    /// <summary>
    /// Names whose fetch returned an error and that wait for the next retry round.
    /// </summary>
    private HashSet<string> _assetsNeadToRetry = new HashSet<string>();

    private bool stoped = false;

    private float _retryDownloadFailedFileTime = RETRY_DOWN_TIME;
    void Update()
    {
        _retryDownloadFailedFileTime -= Time.deltaTime;
        // The timer keeps going below zero while the queue is empty, so a failure after it expires
        // is retried on the next frame.
        if (_retryDownloadFailedFileTime <= 0 && _assetsNeadToRetry.Count > 0)
        {
            _retryDownloadFailedFileTime = RETRY_DOWN_TIME;

            // The set is copied and cleared first, because DownLoadAsset removes names from it
            // before its first yield, and a set cannot change while it is being enumerated.
            string[] assets = new string[_assetsNeadToRetry.Count];
            int index = 0;
            foreach (string name in _assetsNeadToRetry)
            {
                assets[index] = name;
                index++;
            }
            _assetsNeadToRetry.Clear();
            DownloadMissingAssets(assets);
        }
    }

    public void Init(string serverAssetsUrl)
    {
        stoped = false;
        this.serverAssetsUrl = serverAssetsUrl;

        _localAssetsPath = Path.Combine(Application.persistentDataPath, "Assets/NotAb/");
        if (!Directory.Exists(_localAssetsPath))
        {
            Directory.CreateDirectory(_localAssetsPath);
        }
    }

    /// <summary>
    /// Returns true as soon as one name has no local file. Null or empty input returns false.
    /// </summary>
    public bool HasMissingAssets(params string[] assetNames)
    {
        if (assetNames == null || assetNames.Length == 0)
        {
            return false;
        }
        else
        {
            foreach (string name in assetNames)
            {
                if (!File.Exists(GetLocalFullPath(name)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void DownloadMissingAssets(params string[] assetNames)
    {
        if (assetNames == null || assetNames.Length == 0)
        {
            return;
        }
        else
        {
            foreach (string name in assetNames)
            {
                if (!_downloadingAssets.Contains(name) && !File.Exists(GetLocalFullPath(name)))
                {
                    StartCoroutine(DownLoadAsset(name));
                }
            }
        }
    }

    private IEnumerator DownLoadAsset(string name)
    {
        _downloadingAssets.Add(name);
        if (_assetsNeadToRetry.Contains(name))
        {
            _assetsNeadToRetry.Remove(name);
        }

        string path = GetLocalFullPath(name);

        WWW www = new WWW(serverAssetsUrl + name);
        yield return www;
        // After a stop, the result is not tracked, written or queued for retry.
        if (stoped)
        {
            _downloadingAssets.Remove(name);
            yield break;
        }
        AssetInfo assetInfo = new AssetInfo();
        assetInfo.name = name;
        assetInfo.bytesDownloaded = 0;
        if (www.bytes != null)
        {
            assetInfo.bytesDownloaded = www.bytes.Length;
        }

        // The name is removed before the result is handled, so a later call can start it again.
        _downloadingAssets.Remove(name);

        if (!string.IsNullOrEmpty(www.error))
        {
            Tracker.Instance.TrackADDownloadResult((int)AD_INFO_STATUS.DOWNLOAD_FAILED, assetInfo, www.error);
            _assetsNeadToRetry.Add(name);
        }
        else
        {
            try
            {
                File.WriteAllBytes(path, www.bytes);
                Tracker.Instance.TrackADDownloadResult((int)AD_INFO_STATUS.GET_COMPLETE, assetInfo, string.Empty);
                EventManager.ExecuteEvent(EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, name);
            }
            catch (Exception e)
            {
                // Write failures are tracked but are not queued for retry.
                Tracker.Instance.TrackADDownloadResult((int)AD_INFO_STATUS.WRITE_FAILED, assetInfo, e.StackTrace);
                MTDebug.LogError("video write to local failed:" + name);
            }
            
        }

        www.Dispose();
        yield return null;
    }

    public string GetLocalFullPath(string name)
    {
        return Path.Combine(_localAssetsPath, name);
    }

    /// <summary>
    /// Requests already in flight keep running, and only Init clears the flag.
    /// </summary>
    public void StopDownloadMissingAssets()
    {
        stoped = true;
    }
}
