/*
 * Tracks a server-driven maintenance stop and shows the maintenance box together with a large
 * blocking collider. At startup, Init restores a stop saved in MTPlayerPrefs and shows the startup
 * layout when the saved version list covers the running app version; otherwise it clears the saved
 * state. UpdateState, also run on resume, asks GameServerHelper for stop info. OnUpdateStateDone
 * either saves an active stop and shows or refreshes the box, or clears prefs, hides the box and
 * destroys the mask. _inited gates showing the box from server replies, and _updatingState keeps
 * only one request in flight.
 */
using QuabeRex;
using QuabeRex.Utils;
using System;
using UnityEngine;

public class MaintenanceWatcher : Singleton<MaintenanceWatcher> {
	private MaintenanceWatcher() {
    }
    private void OnApplicationPause(bool pause) {
        // Queries the server again each time the app returns from pause.
        if (!pause) {
            UpdateState();
        }
    }
    private const string DATA_KEY_STATE = "MaintenanceWatcher.State";
    private const string DATA_KEY_TEXT = "MaintenanceWatcher.Text";
    private const string DATA_KEY_STOP_VERSIONS = "MaintenanceWatcher.StopVersions";
    private const string DATA_KEY_HAS_NEW_VERSION = "MaintenanceWatcher.HasNewVersion";
    /// <summary>
    /// Set by Init; before Init runs, server replies only save the state and never show the box.
    /// </summary>
    private bool _inited;
    private bool _updatingState;
    private GameObject _maskObj;
    public void Init() {
        _inited = true;
        string curVer = Application.version;
        int localState = MTPlayerPrefs.GetInt(DATA_KEY_STATE, 0);
        if (localState != 0) {
            string stopVersions = MTPlayerPrefs.GetString(DATA_KEY_STOP_VERSIONS, null);
            if (!string.IsNullOrEmpty(stopVersions)) {
                // Takes the text after the last comma; with no comma, LastIndexOf gives -1, so the
                // whole string is used. Example: "1.2.0,1.1.5" yields "1.1.5".
                int showNewVersionPos = stopVersions.LastIndexOf(',') + 1;
                
                string maxIgnoreShowNewVersion = stopVersions.Substring(showNewVersionPos);
                // Shown when the current version appears in the list, or is not newer than its
                // last entry. Contains is a substring test. Example: "1.1.3" against "1.1.5"
                // compares to -1 and is shown; "1.2.0" compares to 1 and is shown only if listed.
                if (stopVersions.Contains(curVer) || (CompAppVer(curVer, maxIgnoreShowNewVersion) != 1)) {
                    string localStateText = MTPlayerPrefs.GetString(DATA_KEY_TEXT, null);
                    int localHasNewVersion = MTPlayerPrefs.GetInt(DATA_KEY_HAS_NEW_VERSION, 0);
                    ShowBox(true, localStateText, localHasNewVersion != 0);
                }
            }

            //没有显示维护界面时（状态已失效）
            if (MaintenanceBox.Current == null) {
                ClearLocalState();
            }
        }
    }
    public void UpdateState() {
        if (!_updatingState) {
            _updatingState = true;
            // The callback clears _updatingState, so further calls are ignored until it runs.
            GameServerHelper.Instance.GetEmergencyStopInfo(OnUpdateStateDone);
        }
    }
    private void OnUpdateStateDone(int state,MTJSONObject stopInfo) {
        _updatingState = false;
        string msg = stopInfo.GetString("text", null);
        string stopVersionsRemote = stopInfo.GetString("stopVersions", null);
        string task = stopInfo.GetString("task", null);
        int hasNewVersion = stopInfo.GetInt("hasNewVersion",0);
        // The stop applies when state is nonzero and either no task is named or the user has
        // finished that task; any other reply takes the clearing branch.
        if (state != 0 && (string.IsNullOrEmpty(task) || Singleton<GameManager>.Instance.User.GetTaskInfo(task).Status == TaskStatus.Finish)) {
            string curVer = Application.version;
            // The current version is put at the front, which keeps the remote last entry last for
            // Init's comparison. Example: remote "1.0.9" and current "1.1.0" become "1.1.0,1.0.9".
            if (string.IsNullOrEmpty(stopVersionsRemote)) {
                stopVersionsRemote = curVer;
            } else {
                if (!stopVersionsRemote.Contains(curVer)) {
                    stopVersionsRemote = curVer + "," + stopVersionsRemote;
                }
            }
            MTPlayerPrefs.SetInt(DATA_KEY_STATE, state);
            MTPlayerPrefs.SetString(DATA_KEY_TEXT, msg);
            MTPlayerPrefs.SetString(DATA_KEY_STOP_VERSIONS, stopVersionsRemote);
            MTPlayerPrefs.SetInt(DATA_KEY_HAS_NEW_VERSION, hasNewVersion);
            MTPlayerPrefs.Save();

            // With no box open, the other-state layout is shown without the message. If the
            // startup layout is up, it is refreshed with the new text and flag. Any other open box
            // is left alone.
            if (_inited) {
                if (MaintenanceBox.Current == null) {
                    ShowBox(false, null, false);
                } else if (MaintenanceBox.Current.IsInInitState()) {
                    ShowBox(true, msg, hasNewVersion != 0);
                }
            }
        }
        else {
            // Saved prefs are cleared and the box and mask are removed, so the next launch shows
            // nothing.
            ClearLocalState();
            if (MaintenanceBox.Current != null) {
                MaintenanceBox.Current.Hide();
            }
            if (_maskObj != null) {
                GameObject.Destroy(_maskObj);
                _maskObj = null;
            }
        }
    }
    private void ShowBox(bool init, string msg, bool hasNewVersion) {
        if (MaintenanceBox.Current == null) {
            // Instantiating runs the box's Awake, which sets Current; the Show call below relies
            // on that.
            GameObject prefab = Resources.Load<GameObject>("MaintenanceBox");
            GameObject.Instantiate(prefab);
        }
        MaintenanceBox.Current.Show(init, msg, hasNewVersion);
        // Adds the mask object if it is not already present.
        CreateMaskObj();
    }

    private void CreateMaskObj()
    {
        // The mask is tracked so it is created once and removed when the box is hidden.
        if (_maskObj != null) {
            return;
        }
        GameObject maskObj = new GameObject();
        _maskObj = maskObj;
        // With no sprite, the collider keeps its default 1 by 1 size, so the scale of 100 makes it
        // cover 100 by 100 units around the origin.
        maskObj.AddComponent<BoxCollider2D>();
        //非常大的背景板，直接遮挡地图
        maskObj.transform.position = new Vector3(0f, 0f, -100f);
        maskObj.transform.localScale = Vector3.one * 100f;
    }

    private void ClearLocalState() {
        // Deletes and saves only when the state key exists; the other three keys are always
        // removed with it.
        if (MTPlayerPrefs.HasKey(DATA_KEY_STATE)) {
            MTPlayerPrefs.DeleteKey(DATA_KEY_STATE);
            MTPlayerPrefs.DeleteKey(DATA_KEY_STOP_VERSIONS);
            MTPlayerPrefs.DeleteKey(DATA_KEY_HAS_NEW_VERSION);
            MTPlayerPrefs.DeleteKey(DATA_KEY_TEXT);
            MTPlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Compares dot-separated numeric versions and returns 1 if A is greater, -1 if it is smaller,
    /// or 0 if they are equal. Missing or non-numeric segments count as 0, so "1.2" equals "1.2.0"
    /// and "1.10" is greater than "1.9".
    /// </summary>
    public int CompAppVer(string verA,string verB) {
        string[] segsA = verA.Split(new char[] { '.' });
        string[] segsB = verB.Split(new char[] { '.' });
        int maxVer = Mathf.Max(segsA.Length, segsB.Length);
        int ctempA;
        int ctempB;
        for (int i = 0;i < maxVer;++i) {
            ctempA = 0;
            if (i < segsA.Length) {
                int.TryParse(segsA[i],out ctempA);
            }
            ctempB = 0;
            if (i < segsB.Length) {
                int.TryParse(segsB[i], out ctempB);
            }
            if(ctempA != ctempB) {
                return ctempA > ctempB ? 1 : -1;
            }
        }
        return 0;
    }
}
