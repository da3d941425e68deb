/// <summary>
/// One downloadable asset (a bundle or a raw file) of the asset list: its name, size, where it
/// is kept on this device and whether it is there.
/// </summary>
public class AssetInfo
{
    public string name;
    /// <summary>Size in bytes given by the asset list.</summary>
    public int bytesTotal;
    /// <summary>Bytes received by the download so far (the whole size once the file is there).</summary>
    public int bytesDownloaded;
    /// <summary>Full path of the file on this device.</summary>
    public string localFile;

    public bool exists
    {
        get { return !string.IsNullOrEmpty(localFile) && System.IO.File.Exists(localFile); }
    }
}
