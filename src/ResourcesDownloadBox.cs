/*
 * Shows the download state of missing asset bundles in a popup and closes it once nothing is left
 * to fetch. While shown, it listens to four EventManager events and routes each into one of two
 * UpdateView overloads. The parameterless one reads byte counts from AssetBundleManager and turns
 * them into a fraction. The other chooses between the disconnect and info views and writes the
 * size, group count, bar and buttons. OnStart and OnPause switch a GameManager flag and redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class ResourcesDownloadBox : PopupPanel
{

    private const float GROUP_SIZE = 3f;

    public GameObject disconnectView;

    public GameObject downloadInfoView;

    public Text downloadSize;

    public Text downloadCount;

    public ProgressBar downloadProgress;

    public GameObject downloadStartButton;

    public GameObject downloadPauseButton;
    
    /// <summary>
    /// Set in OnDestroy. Once it is true, UpdateView and OnClose return early, so event callbacks
    /// that arrive after destruction change nothing.
    /// </summary>
    private bool _isDestroyed;
    
    protected override void OnDestroy()
    {
        this._isDestroyed = true;
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Redrawing first closes the box at once if nothing is missing. The four handlers are
        // removed with the same delegates in OnHideEffectStart, so the two lists must stay in
        // step.
        UpdateView();
        EventManager.RegisterEvent(GameManager.ResourceDownloadStatusChange, this.OnNetStatus);
        EventManager.RegisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", this.OnFailed);
        EventManager.RegisterEvent<float, int>("AssetBundleManager.DownloadMissingAssetsProgress", this.OnProgress);
        EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", this.OnComplete);
    }


    protected override void OnHideEffectStart()
    {
        EventManager.UnregisterEvent(GameManager.ResourceDownloadStatusChange, this.OnNetStatus);
        EventManager.UnregisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", this.OnFailed);
        EventManager.UnregisterEvent<float, int>("AssetBundleManager.DownloadMissingAssetsProgress", this.OnProgress);
        EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", this.OnComplete);
        base.OnHideEffectStart();
    }

    
    private void OnNetStatus()
    {
        UpdateView();
    }

    private void OnProgress(float progress, int bytesTotal)
    {
        this.UpdateView(progress, bytesTotal);
    }


    private void OnComplete(bool  value)
    {
        this.OnClose();
    }

    private void OnFailed(AssetDownloader.ErrorType error)
    {
          // A disk error closes the box only when GameManager also reports low disk space. Any
          // other failure just redraws, which shows the disconnect view when offline.
          if (error == AssetDownloader.ErrorType.Disk && GameManager.Instance.IsLowDiskSpace())
        {
            PopupPanelManager.Current.ShowNotEnoughStorageBox();
            this.OnClose();
        }
        else
        {
            this.UpdateView();
        }
    }


    private void UpdateView()
    {
        int bytesTotal = AssetBundleManager.Instance.GetMissingAssetsBytesTotal();
        // A total of zero or less means nothing is missing, so the box closes. Otherwise progress
        // is downloaded over total, e.g. 3 of 12 MB gives 0.25.
        if (bytesTotal > 0)
        {
            int missingAssetsBytesDownloaded = AssetBundleManager.Instance.GetMissingAssetsBytesDownloaded();
            this.UpdateView((float)missingAssetsBytesDownloaded / bytesTotal, bytesTotal);
            return;
        }
        this.OnClose();
    }

    private void UpdateView(float progress, int bytesTotal)
    {
        if (_isDestroyed || !GameManager.GameIsActive)
        {
            return;
        }
        if (NetworkStatus.Instance.IsConnectivity)
        {
            downloadInfoView.SetActive(true);
            disconnectView.SetActive(false);
        }
        else
        {
            disconnectView.SetActive(true);
            downloadInfoView.SetActive(false);
            return;
        }
        // Bytes to megabytes, e.g. 7,864,320 bytes gives 7.5.
        float downloadSizeF = bytesTotal / 1024f / 1024f;
        // Content is counted in groups of about 3 MB, rounded up, e.g. 7.5 MB gives 3 groups.
        float count = Mathf.CeilToInt(downloadSizeF / GROUP_SIZE);

        // Both buttons start hidden, at most one is turned back on below, and neither is shown
        // once progress reaches 1.
        downloadStartButton.SetActive(false);
        downloadPauseButton.SetActive(false);

        if (progress >=  1)
        {
            downloadSize.text = string.Format("{0}/{1}M", downloadSizeF.ToString("F1"), downloadSizeF.ToString("F1"));
            downloadCount.text = string.Format("{0}/{1}", count, count);
            downloadProgress.CurrValue = 1;
        }
        else
        {
            float currDownloadSize = downloadSizeF * progress;
            downloadSize.text = string.Format("{0}/{1}M", currDownloadSize.ToString("F1"), downloadSizeF.ToString("F1"));

            // progress1 is megabytes per group, and the bar shows progress inside the current
            // group: 7.5 MB, 3 groups and progress 0.5 give 3.75 MB done, 2.5 MB per group, 1
            // group counted and a bar at 3.75 / 2.5 - 1 = 0.5.
            float progress1 = downloadSizeF / count;
            float downloadedCount = (int)(count * progress);
            float currCountProgress = currDownloadSize / progress1 - downloadedCount;
            downloadCount.text = string.Format("{0}/{1}", downloadedCount, count);
            downloadProgress.CurrValue = currCountProgress;
            // While downloading, pause is offered only on a non-Wifi connection; when not
            // downloading, start is offered.
            if (AssetBundleManager.Instance.isDownloadingMissingAssets)
            {
                if (NetworkStatus.Instance.ConnectType != NetworkStatusConnectType.Wifi)
                    downloadPauseButton.SetActive(true);
                
            }
            else
            {
                downloadStartButton.SetActive(true);
            }
        }
    }

    public override bool CanEscape()
    {
        // Escape closes the box only when the base panel allows it.
        if (!base.CanEscape())
        {
            return false;
        }
        this.OnClose();
        return true;
    }

    public void OnClose()
    {
        if (this._isDestroyed)
        {
            return;
        }
        PopupPanelManager.Current.HideResourcesDownloadBox(this);
    }

    public void OnStart()
    {
        // Low disk space shows the storage box and leaves the flag unchanged. Otherwise the flag
        // is set and the view is redrawn, so the buttons follow the current download state.
        if (GameManager.Instance.IsLowDiskSpace())
        {
            PopupPanelManager.Current.ShowNotEnoughStorageBox();
        }
        else
        {
            GameManager.Instance.CanDownloadAtCarrierData = true;
            this.UpdateView();
        }
    }

    public void OnPause()
    {
        GameManager.Instance.CanDownloadAtCarrierData = false;
        this.UpdateView();
    }
}
