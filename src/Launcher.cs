using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start script of LauncherScene: shows the launch progress and the loading tips while
/// GameManager launches, then loads MapScene under the launcher and goes into the map.
/// </summary>
public class Launcher : MonoBehaviour
{
    public static Launcher instance;

    /// <summary>True while the launcher scene is up; GameManager shows notices over it once launched.</summary>
    public static bool active;

    public DownloadProgressBar downloadProgressBar;
    public RandomLoadingTips _randomLoadingTips;

    void Awake()
    {
        instance = this;
        active = true;
    }

    void Start()
    {
        // Back from the game (GotoLauncherScene) the launch is done already and LaunchComplete does not fire again.
        if (GameManager.Instance.isLaunched)
        {
            StartCoroutine(EnterMap());
            return;
        }
        GameManager.Instance.LaunchComplete += OnLaunchComplete;
        GameManager.Instance.Launch();
        // The launch has started: the link the app was opened with is looked at (an upload link is taken now, the
        // others once the map is up, DeepLink.OnLaunchGameEnd).
        DeepLink.Instance.OnLaunchGameBegin();
    }

    void OnLaunchComplete()
    {
        GameManager.Instance.LaunchComplete -= OnLaunchComplete;
        StartCoroutine(EnterMap());
    }

    /// <summary>
    /// Once no box shown during the launch is open, MapScene loads beside the launcher; its HopEnvController loads the map and makes MapScene
    /// the active scene when done. GotoMapScene shows the map and unloads the launcher.
    /// </summary>
    IEnumerator EnterMap()
    {
        // A box shown during the launch (the unreadable-save alert, a notice) stays until the player closes it:
        // leaving the launcher drops every open popup (GameManager.ExitScene).
        while (UIBoxOverlay.HasBox())
        {
            yield return null;
        }
        yield return SceneManager.LoadSceneAsync(SceneType.MapScene.ToString(), LoadSceneMode.Additive);
        while (SceneManager.GetActiveScene().name != SceneType.MapScene.ToString())
        {
            yield return null;
        }
        GameManager.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
    }

    void OnDestroy()
    {
        if (GameManager.IsInstantiated)
        {
            GameManager.Instance.LaunchComplete -= OnLaunchComplete;
        }
        if (instance == this)
        {
            instance = null;
            active = false;
        }
    }
}
