using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One area of a home map (AreaConfig): its place in the map's order, the map it belongs to
/// (MapType, the MapType's name) and the task that opens it (activeTask; none means open from the
/// start). Its art comes in the asset bundle named after it: the unlocked area prefab, and a lock prefab shown until the area opens.
/// </summary>
public class AreaItem
{
    private const string RESOURCE_PATH = "Assets/Art/AbResources/HopEnv/{0}.prefab";
    private const string LOCK_SUFFIX = "_Lock";

    public string id;
    public int order;
    public string MapType = string.Empty;
    public string activeTask = string.Empty;

    public AreaItem(string id_)
    {
        id = id_;
    }

    /// <summary>The shown name of an area.</summary>
    public static string GetAreaName(string areaId)
    {
        return LangConfig.Current.GetLangByKey("Name." + areaId);
    }

    public bool IsActive(UserModel user)
    {
        return user != null && user.IsActive(activeTask);
    }

    public string UnlockResourceName()
    {
        return id;
    }

    public string UnlockResourcePath()
    {
        return string.Format(RESOURCE_PATH, UnlockResourceName());
    }

    public string LockResourceName()
    {
        return id + LOCK_SUFFIX;
    }

    public string LockResourcePath()
    {
        return string.Format(RESOURCE_PATH, LockResourceName());
    }

    /// <summary>The asset bundle holding the area's art.</summary>
    private string BundleName()
    {
        return id.ToLower() + ".ab";
    }

    public bool HasUnlockMissingAsset()
    {
        return AssetBundleManager.Instance.HasMissingAssets(true, BundleName());
    }

    public void DownLoadMissingAsset()
    {
        if (HasUnlockMissingAsset())
        {
            AssetBundleManager.Instance.DownloadMissingAssets(true, BundleName());
        }
    }

    public void SetMissingAssetsHighestPriority()
    {
        if (HasUnlockMissingAsset())
        {
            AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, BundleName());
        }
    }

    public override string ToString()
    {
        return string.Format("[AreaItem] id = {0}, order = {1}, mapType = {2}, active = {3}", id, order, MapType, activeTask);
    }
}
