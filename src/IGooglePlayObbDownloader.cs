/// <summary>
/// Declares a contract for fetching and mounting OBB expansion files, finding their paths and
/// reporting download progress.
/// </summary>
public interface IGooglePlayObbDownloader
{
	string PublicKey { get; set; }
	string GetExpansionFilePath();
	string GetMainOBBPath();
	string GetPatchOBBPath();
	void FetchOBB();
	void MountOBB(string path);
	float GetDownloadProgress();
	long GetDownloadedBytes();
	long GetTotalBytes();
}
