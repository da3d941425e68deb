// Stands in for UnityEngine.SceneManagement: scenes are made by builders that the host registers by name
// (EngineHost.Scenes); loading a scene (Single) destroys the root objects of the loaded scenes but those
// kept by DontDestroyOnLoad, then runs the builder; the scripts then get OnLevelWasLoaded and sceneLoaded is raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { SceneData d = SceneManager.Data(m_Handle); return d != null ? d.Name : null; } }
        public string path { get { string n = name; return n == null ? "" : "Assets/Scenes/" + n + ".unity"; } }
        public bool isLoaded { get { SceneData d = SceneManager.Data(m_Handle); return d != null && d.Loaded; } }
        public int buildIndex { get { SceneData d = SceneManager.Data(m_Handle); return d != null ? d.BuildIndex : -1; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return SceneManager.Data(m_Handle) != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform t in PlayerLoop.s_Roots.ToArray())
                if (t.m_GameObject.m_SceneHandle == m_Handle && !t.m_Destroyed) list.Add(t.m_GameObject);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    internal sealed class SceneData
    {
        public int Handle;
        public string Name;
        public int BuildIndex;
        public bool Loaded;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        private static readonly List<SceneData> s_Scenes = new List<SceneData>();
        private static int s_NextHandle;
        internal static int s_ActiveHandle;
        internal static readonly List<string> s_BuildOrder = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static SceneData Data(int handle)
        {
            foreach (SceneData d in s_Scenes) if (d.Handle == handle) return d;
            return null;
        }

        internal static Scene SceneOfHandle(int handle) { return new Scene(handle); }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_NextHandle = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
            // the scene that holds objects made before any scene is loaded
            s_ActiveHandle = NewScene("Untitled").Handle;
            Data(s_ActiveHandle).Loaded = true;
        }

        static SceneManager() { Reset(); }

        private static SceneData NewScene(string name)
        {
            SceneData d = new SceneData();
            d.Handle = ++s_NextHandle;
            d.Name = name;
            d.BuildIndex = s_BuildOrder.IndexOf(name);
            s_Scenes.Add(d);
            return d;
        }


        public static Scene GetActiveScene() { return new Scene(s_ActiveHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData d = Data(scene.m_Handle);
            if (d == null || !d.Loaded) return false;
            s_ActiveHandle = d.Handle;
            return true;
        }

        // As Unity's: a root object (with its children) moves into a loaded scene.
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            SceneData d = Data(scene.m_Handle);
            if (go == null || d == null || !d.Loaded) { Debug.LogError("MoveGameObjectToScene: no object or no loaded scene."); return; }
            if (go.transform.parent != null) { Debug.LogError("Gameobject is not a root in a scene"); return; }
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.m_GameObject.m_SceneHandle = d.Handle;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Scenes) if (d.Loaded && d.Name == name) return new Scene(d.Handle);
            return new Scene(0);
        }


        private static string NameOf(int sceneBuildIndex)
        {
            return sceneBuildIndex >= 0 && sceneBuildIndex < s_BuildOrder.Count ? s_BuildOrder[sceneBuildIndex] : "Scene" + sceneBuildIndex;
        }

        // Unity loads a scene at the end of the frame in which LoadScene is called.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.QueueSceneLoad(sceneName, mode, op);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.QueueSceneLoad(sceneName, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByName(NameOf(sceneBuildIndex))); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = Data(scene.m_Handle);
            if (d == null || !d.Loaded) return null;
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.QueueSceneUnload(d.Handle, op);
            return op;
        }

        // ---- called by the player loop ----

        // Makes the scene: destroys the old ones (Single), runs the registered builder with new objects
        // going into the new scene, then fills, wakes and announces them.
        internal static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Scenes.ToArray())
                    if (old.Loaded) DoUnload(old.Handle);
            }
            SceneData d = NewScene(sceneName);
            d.Loaded = true;
            int previousActive = s_ActiveHandle;
            if (mode == LoadSceneMode.Single || Data(previousActive) == null || !Data(previousActive).Loaded) s_ActiveHandle = d.Handle;
            Scene scene = new Scene(d.Handle);
            Action build = SceneBuilders.Get(sceneName);
            if (build == null)
                Console.Out.WriteLine("No scene builder is registered for " + sceneName + ": the scene is empty.");
            else
            {
                int saved = s_ActiveHandle;
                s_ActiveHandle = d.Handle;
                PlayerLoop.BuildDeferred(build);
                s_ActiveHandle = saved == d.Handle || mode == LoadSceneMode.Single ? d.Handle : saved;
            }
            Time.s_LevelLoadTime = Time.s_Time;
            PlayerLoop.SendToAll("OnLevelWasLoaded", d.BuildIndex);
            Messages.Raise(sceneLoaded, scene, mode);
        }

        internal static void DoUnload(int handle)
        {
            SceneData d = Data(handle);
            if (d == null || !d.Loaded) return;
            foreach (GameObject go in new Scene(handle).GetRootGameObjects()) PlayerLoop.DestroyNow(go);
            d.Loaded = false;
            s_Scenes.Remove(d);
            Messages.Raise(sceneUnloaded, new Scene(handle));
            if (s_ActiveHandle == handle)
            {
                s_ActiveHandle = 0;
                foreach (SceneData o in s_Scenes) if (o.Loaded) { s_ActiveHandle = o.Handle; break; }
            }
        }
    }
}
