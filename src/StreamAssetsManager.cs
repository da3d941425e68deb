/*
 * Copies packed streaming assets into a folder under persistent data and sends lookups to those
 * copies. Init runs once, sets the source and target roots and starts the DoInit coroutine. DoInit
 * makes the target folder if it is missing and loads the packJS.txt listing. For each listed
 * relative path it compares the MD5 of the extracted file with the listed value, and on a miss it
 * copies that entry's zip out and extracts it. GetStreamAsset gives the target path only for paths
 * DoInit has already recorded, so earlier lookups resolve to the source folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class StreamAssetsManager : Singleton<StreamAssetsManager>
{
    private const int compressLevel = 1;
    private const string fileJS = "packJS.txt";
    private bool _init;
    private string _sourceRootDir = string.Empty;
    private string _targetRootDir = string.Empty;
    /// <summary>
    /// Filled with listing keys while DoInit walks the list, so this set grows during init.
    /// </summary>
    private HashSet<string> _relativePaths = new HashSet<string>();

    public string GetStreamAsset(string relativePath)
    {
        // For example, a listed "a/b.bytes" maps under the hashed folder in persistent data; an
        // unlisted path maps under streamingAssetsPath.
        if (_relativePaths.Contains(relativePath))
        {
            return Path.Combine(_targetRootDir, relativePath);
        }

        return Path.Combine(_sourceRootDir, relativePath);
    }

    public void Init(Action onInited)
    {
        // _init is set before the coroutine starts, so a second call returns without ever invoking
        // its own onInited.
        if (_init)
        {
            return;
        }

        _init = true;
        _sourceRootDir = Application.streamingAssetsPath;
        // The folder name is QuasaNor.Md5Sum of a fixed string, so a different string gives a new
        // folder and the old extraction is never reused.
        _targetRootDir = Path.Combine(
            Path.Combine(Application.persistentDataPath, "StreamingAssetsPack"),
            QuasaNor.Md5Sum("[release.r46.3]190716_b2_android_nodebug_split (上10:44)"));
        StartCoroutine(DoInit(onInited));
    }

    private IEnumerator DoInit(Action onInited)
    {

        float lastFrameTime = Time.realtimeSinceStartup;
        // The time budget for each frame is 0.08 s; both loops yield one frame after that much
        // real time has passed since the last yield.
        float perFrameCostMax = 0.08f;

        // The loop retries until the folder exists; each failure is logged and the step is tried
        // again.
        while (!Directory.Exists(_targetRootDir))
        {
            try
            {
                var dir = Directory.GetParent(_targetRootDir).FullName;

                if (Directory.Exists(dir))
                {
                    // Deleting the whole StreamingAssetsPack parent clears folders left from other
                    // hash names before the new one is made.
                    Directory.Delete(dir, true);
                }

                Directory.CreateDirectory(_targetRootDir);
            }
            catch (Exception ex)
            {
                MTDebug.LogError("[StreamAssetsManager]DoInit: error: " + ex.Message + "\r\n" + ex.StackTrace);
            }

            if (Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax)
            {
                lastFrameTime = Time.realtimeSinceStartup;
                yield return null;
            }
        }

        bool readFileJS = false;
        MTJSONObject json = null;
        string fileJSPath = AssetManager.GetFileURL(Path.Combine(_sourceRootDir, fileJS));
        // A failed load is logged and a fresh WWW request is made, so init waits here until the
        // listing loads.
        while (!readFileJS)
        {
            var fileLoadTask = new WWW(fileJSPath);
            yield return fileLoadTask;

            if (string.IsNullOrEmpty(fileLoadTask.error))
            {
                json = MTJSON.Deserialize(fileLoadTask.text, true);
                readFileJS = true;
            }
            else
            {
                MTDebug.LogError("[StreamAssetsManager]DoInit: fileJs Load Failed. Error:\n " + fileLoadTask.error);
            }

            fileLoadTask.Dispose();
        }

        // If the listing does not parse to a dictionary, extraction is skipped and onInited runs
        // at once.
        Dictionary<string, MTJSONObject> jsonDic = json == null ? null : json.dict;
        if (jsonDic != null)
        {
            var en = jsonDic.GetEnumerator();
            var sourceZipDir = _sourceRootDir;

            // Zip_Temp sits next to the target folder and is emptied first, so no old copied zips
            // remain.
            sourceZipDir = Path.Combine(Directory.GetParent(_targetRootDir).FullName, "Zip_Temp");

            bool copyZip = sourceZipDir != _sourceRootDir;
            if (copyZip && Directory.Exists(sourceZipDir))
            {
                Directory.Delete(sourceZipDir, true);
            }

            while (en.MoveNext())
            {
                // The key is recorded before it is checked, so GetStreamAsset already points at
                // the target while that file is still being extracted.
                _relativePaths.Add(en.Current.Key);
                string checkFile = Path.Combine(_targetRootDir, en.Current.Key);

                // Each pass copies and extracts the zip again until the file exists and its MD5
                // equals the listed string; exceptions while hashing count as a mismatch.
                while (true)
                {
                    try
                    {
                        if (File.Exists(checkFile))
                        {
                            var md5 = QuasaNor.Md5File(checkFile);
                            if (md5 == en.Current.Value.s)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MTDebug.LogError("[StreamAssetsManager]DoInit: error: " + ex.Message + "\r\n" + ex.StackTrace);
                    }

                    // For example, key "a/b.bytes" uses "a/b.bytes.zip" from the source root and
                    // extracts it into the target's "a" folder.
                    string zipfile = string.Format("{0}.zip", en.Current.Key);

                    if (copyZip)
                    {
                        var copyFrom = AssetManager.GetFileURL(Path.Combine(_sourceRootDir, zipfile));
                        var copyTo = Path.Combine(sourceZipDir, zipfile);

                        var fileLoadTask = new WWW(copyFrom);
                        yield return fileLoadTask;

                        // On a load error nothing is written or extracted, and the loop tries the
                        // same entry again.
                        if (string.IsNullOrEmpty(fileLoadTask.error))
                        {
                            FileUtil.SafeWriteAllBytes(copyTo, fileLoadTask.bytes, null);
                            ZipFileHelper.ExtractZip(Path.Combine(sourceZipDir, zipfile), Path.GetDirectoryName(checkFile), true);
                        }

                        fileLoadTask.Dispose();
                    }
                    else
                    {
                        ZipFileHelper.ExtractZip(Path.Combine(sourceZipDir, zipfile), Path.GetDirectoryName(checkFile), false);
                    }

                    if (Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax)
                    {
                        lastFrameTime = Time.realtimeSinceStartup;
                        yield return null;
                    }
                }
            }
        }

        // A null callback is allowed; init then just ends.
        if (onInited != null)
        {
            onInited();
        }
    }
}
