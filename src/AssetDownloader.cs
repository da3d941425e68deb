using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Fetches one asset from the assets server into its local file and reports the end: null on
/// success, else the kind of error and its message.
/// </summary>
public class AssetDownloader
{
    /// <summary>Why a download failed; the values are the error codes the tracker reports (never 0 or -1).</summary>
    public enum ErrorType
    {
        Network = 1,
        Disk = 2,
    }

    private readonly AssetInfo _info;
    private readonly string _url;

    public AssetDownloader(AssetInfo info, string url)
    {
        _info = info;
        _url = url;
    }

    public IEnumerator Download(Action<AssetInfo, ErrorType?, string> onEnd)
    {
        WWW www = new WWW(_url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            string error = www.error;
            www.Dispose();
            onEnd(_info, ErrorType.Network, error);
            yield break;
        }
        byte[] bytes = www.bytes;
        www.Dispose();
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_info.localFile));
            File.WriteAllBytes(_info.localFile, bytes);
        }
        catch (Exception e)
        {
            onEnd(_info, ErrorType.Disk, e.Message);
            yield break;
        }
        _info.bytesDownloaded = bytes.Length;
        onEnd(_info, null, null);
    }
}
