// Part of the UnityEngine stand-in (no Unity counterpart of its own): the player loop. It keeps the live
// objects, runs Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy, coroutines and Invoke, ends
// destroyed objects at the end of the frame and loads queued scenes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        private static readonly List<Transform> s_AssetRoots = new List<Transform>();
        private static readonly List<GameObject> s_All = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<string> s_OpenedUrls = new List<string>();
        internal static bool s_QuitRequested;

        private static int s_DeferDepth;
        private static int s_AssetDepth;
        private static readonly List<Component> s_Deferred = new List<Component>();

        private struct PendingDestroy { public Object Target; public float Time; }
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        private sealed class SceneOp { public string Name; public LoadSceneMode Mode; public int UnloadHandle; public AsyncOperation Op; public int Frame; }
        private static readonly List<SceneOp> s_SceneOps = new List<SceneOp>();
        private static readonly List<AsyncOperation> s_FinishNext = new List<AsyncOperation>();

        internal static bool InFrame { get; private set; }

        // ---- objects ----
        internal static void Register(GameObject go, bool rect)
        {
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Add(t);
            go.m_SceneHandle = SceneManager.s_ActiveHandle;
            if (s_AssetDepth > 0) { go.m_IsAsset = true; s_AssetRoots.Add(t); return; }
            s_All.Add(go);
            s_Roots.Add(t);
        }

        internal static List<Transform> RootList(Transform t) { return t.m_GameObject.m_IsAsset ? s_AssetRoots : s_Roots; }

        internal static IEnumerable<GameObject> LiveObjects() { return s_All.ToArray(); }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.IsAliveObject(go)) throw new NullReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) SwapToRect(go);
                return go.m_Transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            Component c = AddComponentRaw(go, type);
            FieldFiller.FillComponent(c, false, 0);
            if (s_DeferDepth == 0 && s_AssetDepth == 0) WakeTree(c);
            return c;
        }

        // Makes the component without waking it: Instantiate and the scene builders wake what they made at the end.
        internal static Component AddComponentRaw(GameObject go, Type type)
        {
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Unity logs a script's throwing constructor and keeps the component
                Debug.LogException(e.InnerException ?? e);
                c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                if (c is Behaviour) ((Behaviour)c).m_Enabled = true;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour && !go.m_IsAsset) s_Behaviours.Add((MonoBehaviour)c);
            if (s_DeferDepth > 0 && !go.m_IsAsset) { c.m_PendingWake = true; s_Deferred.Add(c); }
            return c;
        }

        private static void SwapToRect(GameObject go)
        {
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform c in old.m_Children) c.m_Parent = rt;
            List<Transform> siblings = old.m_Parent != null ? old.m_Parent.m_Children : RootList(old);
            int i = siblings.IndexOf(old);
            if (i >= 0) siblings[i] = rt;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
        }

        // ---- waking and sleeping ----
        private static void WakeTree(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.m_PendingWake || c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(mb, "Awake", null);
            }
            if (mb.m_Enabled && !mb.m_Destroyed && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Messages.Call(mb, "OnEnable", null);
            }
        }

        private static void Sleep(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, "OnDisable", null);
            }
            if (stopCoroutines) Coroutines.StopAll(mb);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                WakeTree(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Activate(child.m_GameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour) Sleep((MonoBehaviour)c, true);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value) return;
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || b.m_GameObject == null) return;
            if (value) WakeTree(mb);
            else Sleep(mb, false);
        }

        // Objects made inside Begin/EndDefer (a scene builder, Instantiate) are woken together at the end,
        // after their fields are set, as Unity wakes a loaded scene or a fresh copy.
        internal static void BeginDefer() { s_DeferDepth++; }

        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            List<Component> woken = new List<Component>(s_Deferred);
            s_Deferred.Clear();
            foreach (Component c in woken) c.m_PendingWake = false;
            foreach (Component c in woken) WakeTree(c);
        }

        internal static void BeginAsset() { s_AssetDepth++; }
        internal static void EndAsset() { s_AssetDepth--; }

        internal static void BuildDeferred(Action build)
        {
            int start = s_Deferred.Count;
            BeginDefer();
            try
            {
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                // fill the scene objects' serialized fields as the scene file would have
                // (placeholders made on the way fill themselves, a few levels deep)
                Component[] built = s_Deferred.GetRange(start, s_Deferred.Count - start).ToArray();
                foreach (Component c in built) FieldFiller.FillComponent(c, true, 0);
            }
            finally { EndDefer(); }
        }

        // ---- hierarchy ----
        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(t.m_Parent, p)) return;
            if (p != null && p.IsChildOf(t))
            {
                Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                return;
            }
            GameObject go = t.m_GameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = t.position, scale = t.lossyScale;
            Quaternion rot = t.rotation;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else RootList(t).Remove(t);
            t.m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(t);
                go.m_SceneHandle = p.m_GameObject.m_SceneHandle;
            }
            else RootList(t).Add(t);
            if (worldPositionStays)
            {
                t.rotation = rot;
                t.position = pos;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                t.m_LocalScale = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
            }
            t.hasChanged = true;
            bool now = go.activeInHierarchy;
            if (was != now) { if (now) Activate(go); else Deactivate(go); }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).m_GameObject;
            if (go == null) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroy = true;
            go.m_SceneHandle = SceneManager.DontDestroyHandle;
        }

        // ---- finding ----
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            bool wantsGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in s_All.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (wantsGo && type == typeof(GameObject)) { yield return go; continue; }
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in s_All.ToArray())
            {
                if (go.m_Destroyed || go.name != first || !go.activeInHierarchy) continue;
                if (rooted && go.m_Transform.m_Parent != null) continue;
                if (rest == null) return go;
                Transform t = go.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // ---- destroying ----
        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsAliveObject(obj)) return;
            PendingDestroy d;
            d.Target = obj;
            d.Time = Time.s_Time + (t > 0f ? t : 0f);
            s_Destroys.Add(d);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAliveObject(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            CallOnDestroy(go);
            if (go.m_Destroyed) return;
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else RootList(t).Remove(t);
            MarkDestroyed(go);
        }

        private static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_Destroyed && !mb.m_DestroyCalled)
                {
                    mb.m_DestroyCalled = true;
                    Messages.Call(mb, "OnDestroy", null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) CallOnDestroy(child.m_GameObject);
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) MarkDestroyed(child.m_GameObject);
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); s_Behaviours.Remove(mb); }
            }
            go.m_Destroyed = true;
            s_All.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Sleep(mb, true);
                if (mb.m_Awoken && !mb.m_DestroyCalled) { mb.m_DestroyCalled = true; Messages.Call(mb, "OnDestroy", null); }
                Invokes.Cancel(mb, null);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }

        // ---- scenes and async operations ----
        internal static void QueueSceneLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            SceneOp s = new SceneOp();
            s.Name = name; s.Mode = mode; s.Op = op; s.Frame = Time.s_FrameCount;
            s_SceneOps.Add(s);
        }

        internal static void QueueSceneUnload(int handle, AsyncOperation op)
        {
            SceneOp s = new SceneOp();
            s.UnloadHandle = handle; s.Op = op; s.Frame = Time.s_FrameCount;
            s_SceneOps.Add(s);
        }

        internal static void FinishNextFrame(AsyncOperation op) { s_FinishNext.Add(op); }

        private static void RunSceneOps()
        {
            foreach (SceneOp s in s_SceneOps.ToArray())
            {
                if (s.Name == null)
                {
                    s_SceneOps.Remove(s);
                    SceneManager.DoUnload(s.UnloadHandle);
                    s.Op.Finish();
                    continue;
                }
                s.Op.m_Progress = 0.9f;
                if (!s.Op.allowSceneActivation) continue;
                s_SceneOps.Remove(s);
                SceneManager.DoLoad(s.Name, s.Mode);
                s.Op.Finish();
            }
        }

        // Loads a scene at once (the host's start), as the player loads its first scene.
        internal static void LoadSceneNow(string name)
        {
            SceneManager.DoLoad(name, LoadSceneMode.Single);
        }

        // ---- the frame ----
        internal static void RunFrame()
        {
            InFrame = true;
            try
            {
                Time.Advance();
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        mb.m_Started = true;
                        object r = Messages.Call(mb, "Start", null);
                        if (r is System.Collections.IEnumerator && mb.isActiveAndEnabled) mb.StartCoroutine((System.Collections.IEnumerator)r);
                    }
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Messages.CallUpdate(mb, "Update");
                Invokes.Run();
                Coroutines.Resume(false);
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Messages.CallUpdate(mb, "LateUpdate");
                Coroutines.Resume(true);
                foreach (PendingDestroy d in s_Destroys.ToArray())
                    if (d.Time <= Time.s_Time)
                    {
                        s_Destroys.Remove(d);
                        DestroyNow(d.Target);
                    }
                foreach (AsyncOperation op in s_FinishNext.ToArray()) { s_FinishNext.Remove(op); op.Finish(); }
                RunSceneOps();
            }
            finally { InFrame = false; }
        }

        // ---- application ----
        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.isActiveAndEnabled) Messages.Call(mb, message, arg);
        }

        internal static void Quit()
        {
            if (s_QuitRequested) return;
            s_QuitRequested = true;
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        // Forgets every object (stale references then equal null), scene, timer and queued operation (between tests).
        internal static void Reset()
        {
            foreach (GameObject go in s_All.ToArray())
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_Roots.Clear(); s_AssetRoots.Clear(); s_All.Clear(); s_Behaviours.Clear(); s_Deferred.Clear();
            s_Destroys.Clear(); s_SceneOps.Clear(); s_FinishNext.Clear(); s_OpenedUrls.Clear();
            s_DeferDepth = 0; s_AssetDepth = 0; s_QuitRequested = false;
            Coroutines.Reset();
            Invokes.Reset();
            Time.Reset();
            Resources.Forget();
            PlayerPrefs.Forget();
            AndroidJavaObject.Forget();
            SceneManager.Reset();
            Random.InitState(0);   // a new program starts from the fixed seed
            Debug.s_ErrorCount = 0;
        }
    }
}
