/*
 * Runs a debug overlay that survives scene loads and, while shown and the game manager reports
 * cheat mode, rebuilds a text panel every frame. The panel shows level, frame rate, memory,
 * cutscene, sync, resolution and user data. Visibility is recomputed by UpdateActive on Awake,
 * whenever ShowView is set, and after the robot switch turns off the cutscene simulator's loop. A
 * static Current reference points at the live instance from Awake until OnDestroy, and each scene
 * load sets ShowView back to true.
 */
using System;
using QuabeRex;
using DG.Tweening;
using CinemaDirector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Profiling;

public class Cheat : MonoBehaviour
{
    public GameObject ContentObj;
    public GameObject infoView;
    public Text info;
    public GameObject robotSwitch;
    [SerializeField]
    private bool showView = true;

    public bool ShowView
    {
        get
        {
            return showView;
        }

        set
        {
            showView = value;
            UpdateActive();
        }
    }

    public void UpdateActive()
    {
        // The object is active only when both the local flag and cheat mode are true, so setting
        // ShowView to true cannot reveal it outside cheat mode.
        gameObject.SetActive(showView && Singleton<GameManager>.Instance.IsCheat);

        if (robotSwitch != null)
        {
            if(CutsceneSim.Instance != null)
            {
                // The robot switch is shown only while a cutscene simulator exists and is looping.
                robotSwitch.SetActive(CutsceneSim.Instance.loop);
            }
            else
            {
                robotSwitch.SetActive(false);
            }
        }
    }

    public void ChangeInfoActive()
    {
        infoView.SetActive(!infoView.activeSelf);
    }

    static Cheat _instance = null;
    public static Cheat Current
    {
        get { return Cheat._instance; }
    }

    void Awake()
    {
        Cheat._instance = this;

        // Keeping the parent alive preserves the whole panel hierarchy across scene loads, not
        // just this object.
        DontDestroyOnLoad(transform.parent);

        UpdateActive();

        // A manual hide lasts only until the next scene finishes loading.
        SceneManager.sceneLoaded += (Scene a, LoadSceneMode b) =>
        {
            ShowView = true;
        };
    }

    void Update()
    {
        // When hidden or not yet launched, no text is built and the panel keeps its last contents.
        if (!showView || !Singleton<GameManager>.Instance.isLaunched) return;

        string info = string.Empty;

        if (LevelController.Current != null)
        {
            info += "curLevel:" + LevelController.Current.level.id + "\n";
        }

        info += "[release.r46.3]190716_b2_android_nodebug_split (上10:44)";

        info += string.Format("\nFPS: {0} < {1} < {2}",
            Mathf.RoundToInt(FPSHelper.Instance.CacheMinFPS),
            Mathf.RoundToInt(FPSHelper.Instance.CacheAverageFPS),
            Mathf.RoundToInt(FPSHelper.Instance.CacheMaxFPS));

        // Reserved memory is turned from bytes into whole megabytes by two integer divisions, so
        // 157286400 bytes becomes 150.
        info += string.Format("\nMem: R={0} S={1} G={2}", Profiler.GetTotalReservedMemoryLong() / 1024 / 1024,
            SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize);

        Cutscene bcs = null;
        if (CutsceneManager.Current != null)
        {
            bcs = CutsceneManager.Current.Get(CutsceneStartType.Block);
        }

        if (bcs != null)
        {
            info += "\nBCS: " + bcs.name;
        }

        info += "\nIsSyncing: " + GameServerHelper.Instance.IsSyncing;
        info += "\nTimeScale: " + Time.timeScale;

        // Star spending for both the local user and the visited map's user appears only during a
        // visit.
        if (HopEnvController.Current != null && HopEnvController.Current.Status == HopEnvStatus.Visit)
        {
            info += String.Format("\nVisitType:{0},CostStar:User={1},Friend={2}", HopEnvController.Current.VisitFriendType,
                Singleton<GameManager>.Instance.User.StarInfo.StarSpent,
                MapManager.Current.User.StarInfo.StarSpent);
        }

        info += "\nFake tree tap count:" + CheatPanel.wishingTapsCount;
        info += "\nLanguage:" + LangConfig.Current.CurLangCode;

        info += "\nDefault Resolution w:" + Singleton<GameManager>.Instance.DefultResultionW + "; h:" + Singleton<GameManager>.Instance.DefultResultionH;
        info += "\nCurr Resolution w:" + Screen.currentResolution.width + "; h:" + Screen.currentResolution.height;

        info += String.Format("\nLowMem: {0}, ASTC: {1}", GameConfig.IsLowMemoryDevice(), GameConfig.SupportASTCFormat());
        info += String.Format("\nDailyPassLevelCount: {0}", Singleton<GameManager>.Instance.User.GetDataModel<DailyPassLevelCountUserModel>().DailyPassLevelCount);

        this.info.text = info;
    }

    void OnDestroy()
    {
        // After this, Current returns null until another instance runs Awake.
        _instance = null;
    }

    public void OnRobotSwitchClick()
    {
        if (CutsceneSim.Instance != null)
        {
            // After the loop is turned off, UpdateActive mirrors the flag and hides the robot
            // switch.
            CutsceneSim.Instance.loop = false;
            UpdateActive();
        }
    }
}
