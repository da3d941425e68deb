/*
 * Map entry for missing-asset downloads. Its view shows the connected or disconnected graphic from
 * network connectivity. A click opens the download box while assets are still missing, or removes
 * the entry once they are complete.
 */
using UnityEngine;

public class HopUIDownloadStatusBoxEntry : MapButtonEntry
{
    public const string PREFAB_PATH = "Entries/AssetDownloadStatus";
    public GameObject connectStatus;
    public GameObject disconnectStatus;

    public override void OnClick()
    {
        // Clicks are ignored unless the entry is in its Stay state.
        if (state != State.Stay)
        {
            return;
        }

        if (!AssetBundleManager.Instance.IsMissingAssetsDownloadComplete())
        {
            base.OnClick();
            PopupPanelManager.Current.ShowResourcesDownloadBox();
        }
        else
        {
            DestroyEntry();
        }        
    }

    public override void UpdateView()
    {
        if (NetworkStatus.Instance.IsConnectivity)
        {
            connectStatus.SetActive(true);
            disconnectStatus.SetActive(false);
        }
        else
        {
            connectStatus.SetActive(false);
            disconnectStatus.SetActive(true);           
        }
    }
}
