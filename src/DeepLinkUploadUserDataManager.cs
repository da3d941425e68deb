/*
 * Runs a single upload of local game data tied to a feedback id and shows a popup at each step.
 * StartUpload caches the id and asks the player. ConfirmUpload fetches an upload URL from the game
 * server, zips local files and hands them to HttpFileUploader. The uploader callback only records
 * a result. Update turns that result, or a timeout, into success or failure; this class is not a
 * MonoBehaviour, so Unity does not call Update and its owner must call it. Failure keeps the id
 * for TryUploadAgain, and Clear resets everything.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using QuabeRex;

public class DeepLinkUploadUserDataManager
{
    /// <summary>
    /// State for one attempt. `started` gates every async callback, and `finished`/`statusCode` are
    /// written by the uploader callback and read by Update.
    /// </summary>
    class UploadTaskInfo
    {
        public string serverUrl;
        public bool started;
        public bool finished;
        public int statusCode;
        public string feedbackId;
        public HttpFileUploader innerUploader = null;
        public float startTimestamp = 0;
    }

    /// <summary>
    /// Seconds on realtimeSinceStartup, counted from when the URL request begins, so the limit
    /// covers the URL lookup and the upload together. For example, a start at 10.0 fails once the
    /// clock reaches 190.0.
    /// </summary>
    private const int TIMEOUT_DURATION = 180;

    /// <summary>
    /// PlayerPrefs key that holds the feedback id while a task is open. It is removed on success or
    /// Clear and kept on failure.
    /// </summary>
    public const string LOCAL_FEEDBACKID_KEY = "DeepLinkUploadUserData.feedbackId";
    /// <summary>
    /// Event names raised through EventManager. The popup panels listen for them to close
    /// themselves.
    /// </summary>
    public const string TASK_INVALID = "DeepLinkUploadUserData.task_invalid";
    public const string UPLOAD_SUCCESS = "DeepLinkUploadUserData.upload_success";
    public const string UPLOAD_FAIL = "DeepLinkUploadUserData.upload_fail";

    private UploadTaskInfo _curTaskInfo = null;

    /// <summary>
    /// Feedback id of the last failed attempt; TryUploadAgain uses nothing else.
    /// </summary>
    private string _lastUploadFeedbackId = null;

    /// <summary>
    /// EventSystem this class built itself, so Clear destroys only that one and never one belonging
    /// to the scene.
    /// </summary>
    private GameObject _eventSystemObj = null;

    /// <summary>
    /// Set by StartUpload and cleared only by Clear. After a success or failure, StartUpload is
    /// ignored until Clear runs.
    /// </summary>
    private bool _isStarted = false;

    static DeepLinkUploadUserDataManager _instance;

    public static DeepLinkUploadUserDataManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new DeepLinkUploadUserDataManager();
            return _instance;
        }
    }

    public bool isStarted
    {
        get { return _isStarted; }
    }

    /// <summary>An upload in hand: none once it has ended (succeeded, failed, given up) or been cleared.</summary>
    public bool isUploading
    {
        get { return _curTaskInfo != null; }
    }

    public void StartUpload(string feedbackId)
    {
        if (!_isStarted)
        {
            _isStarted = true;
            _curTaskInfo = new UploadTaskInfo();
            _curTaskInfo.feedbackId = feedbackId;
            _lastUploadFeedbackId = null;

            //cache feedbackid in PlayerPrefs for local upload (without network)
            MTPlayerPrefs.SetString(LOCAL_FEEDBACKID_KEY, feedbackId);
            MTPlayerPrefs.Save();

            ShowAskUploadDialog();

            // Without an active, enabled EventSystem the dialog buttons get no input, so one is
            // created with a standalone input module.
            if (EventSystem.current == null || !EventSystem.current.enabled || !EventSystem.current.gameObject.activeInHierarchy)
            {
                _eventSystemObj = new GameObject("EventSystem");
                _eventSystemObj.AddComponent<EventSystem>();
                _eventSystemObj.AddComponent<StandaloneInputModule>();
            }
        }
    }

    /// <summary>
    /// Shows the uploading dialog, stamps the start time for the timeout, then asks the server for
    /// a URL.
    /// </summary>
    private void StartUploadInternal()
    {
        try
        {
            if (_curTaskInfo == null)
            {
                return;
            }

            ShowUploadingDialog();

            _curTaskInfo.started = true;
            _curTaskInfo.startTimestamp = Time.realtimeSinceStartup;

            // 调接口换取url
            GetUploadUrlAsnyc(_curTaskInfo.feedbackId, (status, url) =>
            {
                // Drops a response that arrives after a failure or Clear has removed the task.
                if (_curTaskInfo != null && _curTaskInfo.started)
                {
                    //  0-使用中 1-上传中 2-成功 3-玩家放弃上传


                    if (status == 1)
                    {
                        // An empty URL only logs. The task stays started with no uploader, so
                        // Update's timeout later reports failure.
                        if (!string.IsNullOrEmpty(url))
                        {
                            UploadFile(url);
                        }
                        else
                        {
                            MTDebug.LogError("[DeepLinkUploadUserDataManager] 上传url为空");
                        }
                    }
                    else if (status == 2)
                    {
                        //已上传过，视为上传成功
                        OnUploadSucceed();
                    }
                    else if (status == 3)
                    {
                        // Status 3 means the player gave up. Every open dialog closes through
                        // TASK_INVALID, and all state is reset.
                        EventManager.ExecuteEvent(TASK_INVALID);
                        Clear();
                    }
                    else
                    {
                        //未知状态，　视为上传失败
                        OnUploadFailed();
                    }
                }
            });
        }
        catch (System.Exception e)
        {
            MTDebug.LogErrorFormat("[DeepLinkUploadUserDataManager] message:{0}, stacktrace:{1}", e.Message, e.StackTrace);
        }
    }

    /// <summary>
    /// A nonzero `ret` becomes status -1, and a missing status field becomes 0. Both fall into the
    /// caller's unknown-status branch and count as failures.
    /// </summary>
    private void GetUploadUrlAsnyc(string feedbackId, Action<int, string> onResponse)
    {
        GameServerHelper.Instance.GetUploadUrlByDeeplink(feedbackId, (ret, res) =>
        {
            if (ret == 0)
            {
                int status = res.GetInt("status", 0);
                string url = res.GetString("url", string.Empty);
                onResponse(status, url);
            }
            else
            {
                onResponse(-1, string.Empty);
            }
        });
    }

    /// <summary>
    /// Saves the game first so the zip holds current data, rebuilds the zip from scratch, then
    /// starts the uploader. If the zip does not exist afterwards, no uploader is made and only the
    /// timeout ends the attempt.
    /// </summary>
    private void UploadFile(string serverUrl)
    {
        //Save before Zip
        if (GameManager.Instance != null && GameManager.Instance.isLaunched && GameManager.Instance.User != null)
        {
            GameManager.Instance.SaveData();
        }

        string path = LocalDataUploadManager.zipFilePath;
        _curTaskInfo.serverUrl = serverUrl;
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
        {
            ZipFileHelper.ZipFiles(LocalDataUploadManager.uploadFilePaths, path, ZipFileHelper.CompressionLevel.Level0, false);
        }

        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo.Exists)
        {
            long size = fileInfo.Length;
            _curTaskInfo.innerUploader = new HttpFileUploader(path, serverUrl, (statusCode, duration) =>
            {
                if (_curTaskInfo != null && _curTaskInfo.started)
                {
                    _curTaskInfo.finished = true;
                    _curTaskInfo.statusCode = statusCode;
                }
            });
        }
    }

    /// <summary>
    /// A recorded status of 200 reports completion to the server and then succeeds; any other
    /// status fails. Both outcomes null the task, so later calls do nothing.
    /// </summary>
    public void Update()
    {
        if (_isStarted && _curTaskInfo != null && _curTaskInfo.started)
        {
            if (_curTaskInfo.finished)
            {
                if (_curTaskInfo.statusCode == 200)
                {
                    GameServerHelper.Instance.FinishUploadByDeeplink(_curTaskInfo.feedbackId);
                    OnUploadSucceed();
                }
                else
                {
                    OnUploadFailed();
                }
            }
            //timeout
            else if (Time.realtimeSinceStartup - _curTaskInfo.startTimestamp >= TIMEOUT_DURATION)
            {
                try
                {
                    // On timeout the pending request is aborted before failure is reported. If
                    // Abort throws, the exception is logged, the task stays, and the next call
                    // tries again.
                    if (_curTaskInfo.innerUploader != null && _curTaskInfo.innerUploader.request != null)
                    {
                        _curTaskInfo.innerUploader.request.Abort();
                    }

                    OnUploadFailed();
                }
                catch (Exception e)
                {
                    MTDebug.LogErrorFormat("[DeepLinkUploadUserDataManager] message:{0}, stacktrace:{1}", e.Message, e.StackTrace);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Success drops both the cached id and the retry id, so TryUploadAgain has nothing to resend.
    /// `_isStarted` stays set until the success dialog's OK button calls Clear.
    /// </summary>
    private void OnUploadSucceed()
    {
        //remove FBID in PlayerPrefs
        if (MTPlayerPrefs.HasKey(LOCAL_FEEDBACKID_KEY))
        {
            MTPlayerPrefs.DeleteKey(LOCAL_FEEDBACKID_KEY);
            MTPlayerPrefs.Save();
        }

        //clear cache
        _curTaskInfo = null;

        _lastUploadFeedbackId = null;

        EventManager.ExecuteEvent(UPLOAD_SUCCESS);
        ShowUploadSuccessDialog();
    }

    /// <summary>
    /// Keeps the id for TryUploadAgain. Even with no task, it still fires UPLOAD_FAIL and shows the
    /// failure dialog.
    /// </summary>
    private void OnUploadFailed()
    {
        if (_curTaskInfo != null)
        {
            _lastUploadFeedbackId = _curTaskInfo.feedbackId;
            _curTaskInfo = null;
        }

        EventManager.ExecuteEvent(UPLOAD_FAIL);
        ShowUploadFailedDialog();
    }

    public void ConfirmUpload()
    {
        if (_curTaskInfo != null)
        {
            StartUploadInternal();
        }
        else
        {
            MTDebug.LogError("[DeepLinkUploadUserDataManager] ConfirmUpload but _curTaskInfo is null");
        }
    }

    public void CancelUpload()
    {
        Clear();
    }

    /// <summary>
    /// Does nothing unless a failure stored an id. The id is consumed, so a second call before the
    /// next failure does nothing.
    /// </summary>
    public void TryUploadAgain()
    {
        if (!string.IsNullOrEmpty(_lastUploadFeedbackId))
        {
            _curTaskInfo = new UploadTaskInfo();
            _curTaskInfo.feedbackId = _lastUploadFeedbackId;
            _lastUploadFeedbackId = null;
            StartUploadInternal();
        }
    }

    private void ShowAskUploadDialog()
    {
        PopupPanelManager.Current.ShowBox(typeof(DeepLinkAskUploadUserDataUI));
    }

    private void ShowUploadingDialog()
    {
        PopupPanelManager.Current.ShowBox(typeof(DeepLinkUploadingUserDataUI));
    }
    private void ShowUploadFailedDialog()
    {
        PopupPanelManager.Current.ShowBox(typeof(DeepLinkUploadUserDataFailUI));
    }
    private void ShowUploadSuccessDialog()
    {
        PopupPanelManager.Current.ShowBox(typeof(DeepLinkUploadUserDataSuccessUI));
    }

    /// <summary>
    /// Full reset: destroys a self-made EventSystem, removes the cached id, clears both task
    /// fields, and lets StartUpload run again.
    /// </summary>
    public void Clear()
    {
        if (_eventSystemObj != null)
        {
            UnityEngine.Object.Destroy(_eventSystemObj);
            _eventSystemObj = null;
        }

        if (MTPlayerPrefs.HasKey(LOCAL_FEEDBACKID_KEY))
        {
            MTPlayerPrefs.DeleteKey(LOCAL_FEEDBACKID_KEY);
            MTPlayerPrefs.Save();
        }

        _curTaskInfo = null;
        _lastUploadFeedbackId = null;
        _isStarted = false;
    }
}
