/*
 * Packs a fixed set of local data files into a zip and uploads it when the game server asks for
 * it. Separately, it downloads a user file from a URL given by the server. Upload works in two
 * phases across calls: it zips only if an earlier server reply stored the needUpload flag, then
 * asks the server again and sends the zip when a URL comes back. Upload results may arrive on
 * another thread, so they are queued under a lock, and Update must be called regularly from the
 * main thread to report them to Tracker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// 本地数据上传管理
/// </summary>
public static class LocalDataUploadManager
{   
    /// <summary>
    /// 需要上传的数据文件路径
    /// </summary>
    public static readonly string[] uploadFilePaths = new string[]
    {
        Path.Combine(Application.persistentDataPath, "user.db"),
        Path.Combine(Application.persistentDataPath, "activity_conf.db"),
        Path.Combine(Application.persistentDataPath, "group.db"),
        Path.Combine(Application.persistentDataPath, "PlayerPrefs.db"),
        Path.Combine(Application.persistentDataPath, "mtgs.bin"),
        Path.Combine(Application.persistentDataPath, "mtgsu.bin"),
        Path.Combine(Application.persistentDataPath, "mtpb.bin"),
        Path.Combine(Application.persistentDataPath, "mtpbk.bin"),
        Path.Combine(Application.persistentDataPath, "mtpm.bin"),
        Path.Combine(Application.persistentDataPath, "mtt.bin"),
        Path.Combine(Application.persistentDataPath, "mtti.bin"),
        Path.Combine(Application.persistentDataPath, "mtauth.bin")
    };

    /// <summary>
    /// Built lazily because it needs Tracker's client type and track id. Once set, it is reused for
    /// as long as the static field lives.
    /// </summary>
    private static string _zipFilePath;
    /// <summary>
    /// ZIP包的存放路径
    /// </summary>
    public static string zipFilePath
    {
        get
        {
            if (string.IsNullOrEmpty(_zipFilePath))
            {
                _zipFilePath = Path.Combine(Application.persistentDataPath, string.Format("Zip/UserData_{0}_{1}_{2}.zip", "1.46.3", Tracker.Instance.GetClientType(), Tracker.Instance.TrackId.id));
            }
            return _zipFilePath;
        }
    }

    /// <summary>
    /// Filled by the upload callback and drained by Update. Enqueue and Dequeue run under a lock on
    /// the queue itself.
    /// </summary>
    static Queue<UploadFileFinishedInfo> _uploadFileFinishedInfoQueue = new Queue<UploadFileFinishedInfo>();

    //文件上传完成信息
    public struct UploadFileFinishedInfo
    {
        public string zipFilePath;
        public string serverUrl;
        public int statusCode;
        public float duration;
    }

    /// <summary>
    /// Keeps a reference to the most recently created uploader.
    /// </summary>
    private static HttpFileUploader _uploader;

    public static void Upload()
    {
        try
        {
            // Any zip left from an earlier run is removed first, so a stale archive is never sent.
            if(File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }

            //数据压缩
            if (MTPlayerPrefs.GetInt("LocalDataUpload.needUpload", 0) == 1)
            {
                // Stage 0 and stage 1 tracker events bracket the packing, and stage 1 reports
                // whether the zip exists and its size. Level0 stores files uncompressed, and
                // ZipFiles skips any listed file that does not exist.
                Tracker.Instance.TrackPackLocalData(0, false, 0);
                ZipFileHelper.ZipFiles(uploadFilePaths, zipFilePath, ZipFileHelper.CompressionLevel.Level0, false);
                FileInfo finfo = new FileInfo(zipFilePath);
                Tracker.Instance.TrackPackLocalData(1, finfo.Exists, finfo.Exists ? finfo.Length : 0);
            }

            //获取上传服务器路径并上传
            GetUploadUrlAsnyc((uploadUrl) =>
            {
                // On the first request the flag was still 0 above, so no zip exists and UploadFile
                // does nothing. The flag saved in GetUploadUrlAsnyc makes the next Upload pack and
                // send.
                UploadFile(uploadUrl);
            });

        }
        catch (Exception e)
        {
            // Only synchronous errors are caught here. The callbacks that run later are outside
            // this try.
            MTDebug.LogError("[LocalDataUploadManager] error: " + e.Message + "\r\n" + e.StackTrace);
        }
    }

    private static void GetUploadUrlAsnyc(Action<string> onGotUrl)
    {
        Tracker.Instance.TrackNeedUploadData(0, 0);
        //获取服务器是否需要上传信息
        GameServerHelper.Instance.GetNeedUploadLocalFile( (ret, res) =>
            {
                // 0 means success. Any other result leaves the flag as it was and uploads nothing.
                if (ret == 0)
                {
                    var need = res.GetInt("need", 0) == 1 ? true : false;
                    Tracker.Instance.TrackNeedUploadData(1, res.GetInt("need", 0));

                    if (need)
                    {
                        var url = res.GetString("url", string.Empty);
                        // A "need" reply without a URL leaves the flag unchanged and uploads
                        // nothing.
                        if (!string.IsNullOrEmpty(url))
                        {
                            MTPlayerPrefs.SetInt("LocalDataUpload.needUpload", 1);
                            MTPlayerPrefs.Save();
                            onGotUrl(url);
                        }
                    }
                    else
                    {
                        // Clearing the flag stops packing on later Upload calls.
                        MTPlayerPrefs.SetInt("LocalDataUpload.needUpload", 0);
                        MTPlayerPrefs.Save();
                    }
                }
            });
    }

    private static void UploadFile(string serverUrl)
    {
        //数据上传
        FileInfo fInfo = new FileInfo(zipFilePath);
        if (fInfo.Exists)
        {
            long fileSize = fInfo.Length;
            Tracker.Instance.TrackUploadLocalData(0, 0, 0f, fileSize);
            // The callback may run on the response thread, or synchronously during this
            // constructor with status 0 if sending failed, so it only queues the result.
            _uploader = new HttpFileUploader(zipFilePath, serverUrl, (statusCode, duration) => 
                {
                    lock(_uploadFileFinishedInfoQueue)
                    {
                        UploadFileFinishedInfo info = new UploadFileFinishedInfo();
                        info.zipFilePath = zipFilePath;
                        info.serverUrl = serverUrl;
                        info.statusCode = statusCode;
                        info.duration = duration;
                        _uploadFileFinishedInfoQueue.Enqueue(info);
                    }
                });
        }
    }

    public static void Update()
    {
        //在主线程中处理上传完成信息
        if(_uploadFileFinishedInfoQueue.Count > 0)
        {
            // At most one result is handled per call, so several queued results take several
            // calls.
            try
            {
                lock (_uploadFileFinishedInfoQueue)
                {
                    UploadFileFinishedInfo info = _uploadFileFinishedInfoQueue.Dequeue();
                    // The size is read again at report time, so it reflects the zip as it is at
                    // that moment.
                    FileInfo fInfo = new FileInfo(zipFilePath);
                    Tracker.Instance.TrackUploadLocalData(1, info.statusCode, info.duration, fInfo.Exists ? fInfo.Length : 0);
                }
            }
            catch(Exception e)
            {
                
                MTDebug.LogError("[LocalDataUploadManager] " + e.Message);
            }
        }
    }

    /// <summary>
    /// Stops a second download from starting while one is pending. It is reset at the end of the
    /// server callback, whatever the outcome.
    /// </summary>
    static bool _downloadingServerUserFile = false;
    public static void Download()
    {
        if(_downloadingServerUserFile)
        {
            return;
        }
        _downloadingServerUserFile = true;

        GameServerHelper.Instance.GetUserFileDownloadUrl( (ret, res) =>
            {
                if(ret == 0)
                {
                    var downloadUrl = res.GetString("url", string.Empty);
                    if (!string.IsNullOrEmpty(downloadUrl))
                    {
                        try
                        {
                            HttpsValidator.InstallSSLAuth();

                            HttpWebRequest request = WebRequest.Create(downloadUrl) as HttpWebRequest;
                            request.Method = "GET";
                            // The download runs synchronously inside the server callback and
                            // blocks that thread until the whole body has been read.
                            HttpWebResponse httpWebResponse = request.GetResponse() as HttpWebResponse;

                            if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                            {
                                using (var responseStream = httpWebResponse.GetResponseStream())
                                {
                                    using (MemoryStream bodyReader = new MemoryStream())
                                    {
                                        byte[] buffer = new byte[256];
                                        int readed = 0;
                                        // The whole body is read into memory in 256-byte chunks
                                        // before writing, so an empty body produces no file.
                                        do
                                        {
                                            readed = responseStream.Read(buffer, 0, buffer.Length);
                                            bodyReader.Write(buffer, 0, readed);

                                        } while (readed > 0);
                                        byte[] dat = bodyReader.ToArray();

                                        if (dat.Length > 0)
                                        {
                                            // Any earlier download at this path is replaced, and
                                            // the Zip folder is created if it is missing.
                                            var zipFilePath = Path.Combine(Application.persistentDataPath, "Zip/ServerFile.zip");
                                            if (File.Exists(zipFilePath))
                                            {
                                                File.Delete(zipFilePath);
                                            }

                                            if (!Directory.Exists(Path.GetDirectoryName(zipFilePath)))
                                            {
                                                Directory.CreateDirectory(Path.GetDirectoryName(zipFilePath));
                                            }

                                            FileUtil.SafeWriteAllBytes(zipFilePath, dat);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MTDebug.LogError("[LocalDataUploadManager] download server user file failed, statusCode: " + httpWebResponse.StatusCode);
                            }
                            httpWebResponse.Close();
                        }
                        catch(Exception e)
                        {
                            MTDebug.LogError("[LocalDataUploadManager] download server user file exception, " + e.Message);
                        }
                        finally
                        {
                            // Paired with the InstallSSLAuth call above and runs whether or not
                            // the download succeeded.
                            HttpsValidator.UninstallSSLAuth();
                        }
                    }
                }
                _downloadingServerUserFile = false;
            });
    }
}
