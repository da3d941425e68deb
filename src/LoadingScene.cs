/*
 * Loads the scene for GameManager's current scene type in the background, holding activation back,
 * and fills the loading bar. The OnProgress coroutine gives the raw scene load the first 0.3 of
 * the bar. It then waits for the object pools to preload for a map or level scene, and for a level
 * it also prepares the level config's seeds. A map scene is activated inside its own branch, while
 * the other scene types reach the shared tail, which sets the bar to 1 and activates. When
 * LoadingTips reports that the bar has finished, the tips are hidden. Once hiding is complete,
 * GameManager is notified, along with either the map's environment controller or a level wallpaper
 * event.
 */
using LevelEditor;
using QuabeRex;
using QuabeRex.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    /// <summary>
    /// Event key raised with the current LevelStatus once the tips finish hiding on a level scene.
    /// </summary>
    public const string LEVEL_SCENE_WALLPAPER_HIDED = "LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED";
    public const float sceneInitProgress = 0.3f;
    public const float mapSceneActiveProgress = 0.6f;

    LoadingTips _loadingTip;

    private void Awake()
    {
        _loadingTip = LoadingTips.Instance;
    }

    void Start()
    {
        AsyncOperation _async = SceneManager.LoadSceneAsync(QuabeRex.Singleton<GameManager>.Instance.CurrSceneType.ToString());
        // Keeps the new scene inactive until the pools are preloaded and the bar is set.
        _async.allowSceneActivation = false;
        StartCoroutine(OnProgress(_async));

        GameServerHelper.Instance.GetVisitInfo();
        GameServerHelper.Instance.GetFrequentlyUpdateData();
    }


    IEnumerator OnProgress(AsyncOperation async)
    {
        _loadingTip.SetProgressFinished(ProgressFinished);
        // Level scenes keep the music running, because the level start melody has just been
        // played.
        bool stopBGM = true;
        bool normalActiveScene = true;
        GameManager gm = QuabeRex.Singleton<GameManager>.Instance;
        if (gm.isLevelScene())
        {
            SoundManager.Instance.PlayLevelStartMelody();
            stopBGM = false;
        }
        // With activation disallowed, Unity stops progress at 0.9 and isDone stays false, so this
        // loop ends at 0.9. For example, a progress of 0.45 shows 0.135 on the bar.
        while (!async.isDone && async.progress < 0.9f)
        {
            _loadingTip.SetProgress(async.progress * sceneInitProgress);
            yield return null;
        }
        if (GameConfig.IsLowMemoryDevice())
        {
            Resources.UnloadUnusedAssets();
        }

        _loadingTip.SetProgress(sceneInitProgress);
        if (gm.isMapScene())
        {
            SoundManager.Instance.OnSceneSwitched(SceneType.MapScene);

            GameObjectPoolManager.instance.OnSceneLoad(PoolPlace.Map, null);
            // Bar = async.progress × (0.3 + 0.3 × preload). With progress at 0.9 and preload at
            // 0.5, that gives 0.9 × 0.45 = 0.405. The loop only exits when preload is exactly 1.
            while (GameObjectPoolManager.instance.preloadProgress != 1f)
            {
                _loadingTip.SetProgress(async.progress * (sceneInitProgress + sceneInitProgress * GameObjectPoolManager.instance.preloadProgress));
                yield return null;
            }

            // Clearing this skips the shared tail, because the map scene is activated right here.
            normalActiveScene = false;
            if (stopBGM == true)
            {
                SoundManager.Instance.StopBGMusic();
            }
            async.allowSceneActivation = true;
        }
        else if (gm.isLevelScene())
        {
            // level
            GameObjectPoolManager.instance.OnSceneLoad(PoolPlace.Level, null);
            while (GameObjectPoolManager.instance.preloadProgress != 1f)
            {
                // Bar = progress × (0.3 + 0.68 × preload), which approaches 0.9 × 0.98 = 0.882
                // before the jump to 0.98.
                _loadingTip.SetProgress(async.progress * (sceneInitProgress + 0.68f * GameObjectPoolManager.instance.preloadProgress));
                yield return null;
            }

            SoundManager.Instance.OnSceneSwitched(SceneType.LevelScene);

            _loadingTip.SetProgress(0.98f);
            yield return null;

            LevelConfig levelConf = null;
            int seed = 0;
            // A test config from the level editor wins, along with its seed. Otherwise seeds are
            // loaded only when the config has none, from a config named after the level, such as
            // "seeds_12" for level 12. If that config is missing, an error is logged and loading
            // continues.
            if (LevelEditorController.testLevelConf != null)
            {
                levelConf = LevelEditorController.testLevelConf;
                seed = LevelEditorController.testLevelSeed;
            }
            else
            {
                int levelNum = QuabeRex.Singleton<GameManager>.Instance.currLevel;
                levelConf = QuabeRex.Singleton<GameConfig>.Instance.GetLevel(levelNum);
                if (levelConf.seeds == null)
                {
                    string fileName = "seeds_" + levelNum;
                    Dictionary<string, MTJSONObject> json = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(fileName).dict;
                    if (json != null && json.ContainsKey("seeds"))
                    {
                        List<MTJSONObject> list = json["seeds"].list;
                        levelConf.SetSeeds(list);
                    }
                    else
                    {
                        MTDebug.LogError("LoadingScene::LoadLevelSeeds: <" + fileName + "> is missing.");
                    }
                }
                seed = 0;
            }
        }
        else if (gm.isLevelEditorScene())
        {
            // The editor scene clears every pool except the global one and waits for no preload.
            GameObjectPoolManager.instance.ClearExceptGlobal();
        }

        // Shared tail for level, editor and any other scene type.
        if (normalActiveScene == true)
        {
            _loadingTip.SetProgress(1f);
            yield return null;
            if (stopBGM == true)
            {
                SoundManager.Instance.StopBGMusic();
            }
            async.allowSceneActivation = true;
        }
    }

    /// <summary>
    /// Registered with SetProgressFinished. For a map scene, the environment controller is told
    /// before the tips' hide animation finishes.
    /// </summary>
    private void ProgressFinished()
    {
        _loadingTip.Hide(LoadingTipsHideFinished);
        if (QuabeRex.Singleton<GameManager>.Instance.CurrSceneType == SceneType.MapScene)
        {
            HopEnvController.Current.OnLoadingFinishedBeforeAnim(true);
        }
    }

    void LoadingTipsHideFinished()
    {
        // Runs after the tips have finished hiding, so GameManager learns that loading is done
        // only after the screen is clear.
        QuabeRex.Singleton<GameManager>.Instance.OnLoadingSceneFinish();
        if (QuabeRex.Singleton<GameManager>.Instance.CurrSceneType == SceneType.MapScene)
        {
            HopEnvController.Current.OnLoadingFinished(true);
        }
        else if (QuabeRex.Singleton<GameManager>.Instance.CurrSceneType == SceneType.LevelScene)
        {
            EventManager.ExecuteEvent<LevelStatus>(LEVEL_SCENE_WALLPAPER_HIDED, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus);
        }
    }
}
