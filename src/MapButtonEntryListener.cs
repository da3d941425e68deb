/*
 * Turns asset-download and login events into OnEntryStageChanged calls on the
 * MapButtonEntryController on the same GameObject, so the download status entry and the login
 * entry appear and disappear with those states. Awake registers the handlers and runs them once so
 * the entries match the current state from the start.
 */
using UnityEngine;
using QuabeRex;

public class MapButtonEntryListener : MonoBehaviour
{
    private MapButtonEntryController _entryController;

    void Awake()
    {
        // Must sit on the same GameObject as the controller, because GetComponent only looks
        // there.
        _entryController = GetComponent<MapButtonEntryController>();
        RegistEvents();

        InitIcons();
    }

    void OnDestroy()
    {
        UnRegistEvents();
    }

    private void RegistEvents()
    {
        EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsStart", OnDownloadingMissingAssetsStageChanged);
        EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsStopped", OnDownloadingMissingAssetsStageChanged);
        EventManager.RegisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", OnDownloadingMissingAssetsFailed);
        EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnDownloadingMissingAssetsStageChanged);
        EventManager.RegisterEvent("BirdLoginController.StateChanged", OnBirdLoginStateChanged);
    }

    private void UnRegistEvents()
    {
        EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsStart", OnDownloadingMissingAssetsStageChanged);
        EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsStopped", OnDownloadingMissingAssetsStageChanged);
        EventManager.UnregisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", OnDownloadingMissingAssetsFailed);
        EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnDownloadingMissingAssetsStageChanged);
        EventManager.UnregisterEvent("BirdLoginController.StateChanged", OnBirdLoginStateChanged);
    }

    private void OnSpringTreeStageChanged()
    {

    }

    /// <summary>
    /// Shows or removes the login entry according to CanShowEntry.
    /// </summary>
    private void OnBirdLoginStateChanged()
    {
        bool canShow = BirdLoginController.Instance.CanShowEntry();
        _entryController.OnEntryStageChanged(typeof(BirdLoginEntry), canShow, "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon2.prefab");
    }

    /// <summary>
    /// The bool from the event is ignored; the entry stays while missing assets are not fully
    /// downloaded, and a repeated show only refreshes the existing entry.
    /// </summary>
    private void OnDownloadingMissingAssetsStageChanged(bool value)
    {
        bool isDownloading = !AssetBundleManager.Instance.IsMissingAssetsDownloadComplete();
        _entryController.OnEntryStageChanged(typeof(HopUIDownloadStatusBoxEntry), isDownloading, "Entries/AssetDownloadStatus");
    }

    /// <summary>
    /// A failed download leaves the entry shown as long as the download is incomplete.
    /// </summary>
    private void OnDownloadingMissingAssetsFailed(AssetDownloader.ErrorType error)
    {
        bool isDownloading = !AssetBundleManager.Instance.IsMissingAssetsDownloadComplete();
        _entryController.OnEntryStageChanged(typeof(HopUIDownloadStatusBoxEntry), isDownloading, "Entries/AssetDownloadStatus");
    }

    private void InitIcons()
    {
        OnSpringTreeStageChanged();
        OnBirdLoginStateChanged();
        OnDownloadingMissingAssetsStageChanged(false);
    }
}
