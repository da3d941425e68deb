/*
 * Runs a callback once a set of asset bundles is fully present, either at once or after the bundle
 * manager finishes downloading them. Pending requests sit in a shared list, and every
 * download-complete event rechecks each one, firing and dropping those whose bundles are no longer
 * missing. The lazily built instance subscribes to that event in its constructor, so queued
 * callbacks depend on that instance existing.
 */
using System;
using System.Collections.Generic;
using QuabeRex;

public class AssetBundleHelper
{
	private static AssetBundleHelper _instance;
	private List<WaitForAssetBundleTask> _tasks = new List<WaitForAssetBundleTask>();

	public static AssetBundleHelper instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AssetBundleHelper();
			}
			return _instance;
		}
	}

	public AssetBundleHelper()
	{
		EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetBundleDownloadComplete);
	}

	/// <summary>
	/// A null or empty name list counts as ready. A request with the same callback delegate and the
	/// same names as one already queued is dropped, so that callback runs only once.
	/// </summary>
	public void MakeSureHasAssetBundles(Action onAssetBundleReady, params string[] abNames)
	{
		if (abNames == null || abNames.Length == 0)
		{
			if (onAssetBundleReady != null)
			{
				onAssetBundleReady();
			}
			return;
		}
		if (ContainsTask(onAssetBundleReady, abNames))
		{
			return;
		}
		if (!Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, abNames))
		{
				if (onAssetBundleReady != null)
				{
						onAssetBundleReady();
				}
		}
		else
		{
				WaitForAssetBundleTask waitForAssetBundleTask = default(WaitForAssetBundleTask);
				waitForAssetBundleTask.onAssetBundleReady = onAssetBundleReady;
				waitForAssetBundleTask.abNames = abNames;
				_tasks.Add(waitForAssetBundleTask);
				Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, abNames);
				Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, abNames);
		}
	}

	private void OnAssetBundleDownloadComplete(AssetInfo obj)
	{
		// Walks backward so RemoveAt does not shift entries not yet visited. Each task is removed
		// before its callback runs.
		for (int i = _tasks.Count - 1; i >= 0; i--)
		{
			WaitForAssetBundleTask waitForAssetBundleTask = _tasks[i];
			if (!Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, waitForAssetBundleTask.abNames))
			{
				_tasks.RemoveAt(i);
				if (waitForAssetBundleTask.onAssetBundleReady != null)
				{
					waitForAssetBundleTask.onAssetBundleReady();
				}
			}
		}
	}

	private bool ContainsTask(Action onAssetBundleReady, params string[] abNames)
	{
		for (int i = 0; i < _tasks.Count; i++)
		{
			WaitForAssetBundleTask waitForAssetBundleTask = _tasks[i];
			if (waitForAssetBundleTask.onAssetBundleReady == onAssetBundleReady && ArrayCompareUtil<string>.CompareContent(waitForAssetBundleTask.abNames, abNames))
			{
				return true;
			}
		}
		return false;
	}

	private struct WaitForAssetBundleTask
	{
		public Action onAssetBundleReady;
		public string[] abNames;
	}
}
